/*
 * Builds the challenge-selection window. Awake clones a level-button template 45 times into three
 * difficulty groups, each with its own colors. Every enable recolors the buttons from the
 * open-challenge count in ResourceManager. Tapping a button that is not locked switches the game
 * to challenge mode, records its id, turns off both power-ups, and either resumes a saved
 * unfinished board or restarts. Locked buttons only play a negative sound, and ClickClose sends
 * the game back to the Menu state.
 */
using Assets.Scripts.Synonia;
using UnityEngine;
using UnityEngine.UI;

namespace PririRix.TwoForTwo
{
    public class UIChallenges : UIWindow
    {
        [SerializeField]
        private GameManager game;
        [SerializeField]
        private global::Assets.Scripts.Synonia.Data.SoundManager sound;
        [SerializeField]
        private UIChallengeLevel levelTemplate;

        [Header("Easy")]
        [SerializeField]
        private RectTransform easyRootLevels;
        [SerializeField]
        private Color32 easyFrontColor;
        [SerializeField]
        private Color32 easyShadowColor;
        [SerializeField]
        private Color32 easyCurrentColor;
        [SerializeField]
        private Color32 easyNotActiveColor;
        [Header("Medium")]
        [SerializeField]
        private RectTransform mediumRootLevels;
        [SerializeField]
        private Color32 mediumFrontColor; 
        [SerializeField]                  
        private Color32 mediumShadowColor;
        [SerializeField]
        private Color32 mediumCurrentColor;
        [SerializeField]
        private Color32 mediumNotActiveColor;
        [Header("Hard")]
        [SerializeField]
        private RectTransform hardRootLevels;
        [SerializeField]
        private Color32 hardFrontColor;   
        [SerializeField]                  
        private Color32 hardShadowColor;
        [SerializeField]
        private Color32 hardCurrentColor;
        [SerializeField]
        private Color32 hardNotActiveColor;
        
        /// <summary>
        /// Filled by Awake, which replaces any array assigned in the inspector; indexed by
        /// challenge id.
        /// </summary>
        [SerializeField]
        private UIChallengeLevel[] allChallenges;

        /// <summary>
        /// Cached in Awake for UpdateLevels; OnSelectLevel reads ResourceManager.Instance directly
        /// instead.
        /// </summary>
        private ResourceManager rm;
        
        /// <summary>
        /// How a button is drawn. Active can be replayed, Current is the one to play next, and
        /// NotActive is locked and refused by OnSelectLevel.
        /// </summary>
        public enum UIChallengeState
        {
            Active,
            NotActive,
            Current
        }

        private void Awake()
        {
            rm = ResourceManager.Instance;

            // The 45 level buttons are built from the template, fifteen a group: ids 0-14 easy,
            // 15-29 medium, 30-44 hard.
            allChallenges = new UIChallengeLevel[45];
            CreateLevels(easyRootLevels, 0, easyFrontColor, easyShadowColor, easyCurrentColor, easyNotActiveColor);
            CreateLevels(mediumRootLevels, 15, mediumFrontColor, mediumShadowColor, mediumCurrentColor, mediumNotActiveColor);
            CreateLevels(hardRootLevels, 30, hardFrontColor, hardShadowColor, hardCurrentColor, hardNotActiveColor);
        }

        /// <summary>
        /// Creates 15 buttons with consecutive ids starting at firstId and parents them to root.
        /// Each is named Level plus its id and given a back-reference to this window and its group
        /// colors.
        /// </summary>
        private void CreateLevels(RectTransform root, int firstId, Color32 frontColor, Color32 shadowColor, Color32 currentColor, Color32 notActiveColor)
        {
            for (int id = firstId; id < firstId + 15; id++)
            {
                allChallenges[id] = Instantiate(levelTemplate, root);
                allChallenges[id].name = "Level" + id;
                allChallenges[id].Init(this, id, frontColor, shadowColor, currentColor, notActiveColor);
            }
        }

        /// <summary>
        /// Unity runs Awake before the first OnEnable, so the buttons exist before they are
        /// recolored. Refreshing on every enable picks up challenges opened since the window was
        /// last shown.
        /// </summary>
        private void OnEnable()
        {
            UpdateLevels();
        }

        /// <summary>
        /// The last open challenge is Current, earlier ones are Active and later ones NotActive.
        /// For example, CountOpenChallenges 5 makes ids 0-3 Active, 4 Current and 5-44 NotActive.
        /// </summary>
        private void UpdateLevels()
        {
            for (int i = 0; i < allChallenges.Length; i++)
            {
                // When the count equals 46, no button is locked and the Current mark follows
                // CurrentChallengeId instead of the count.
                if (rm.Challenges.CountOpenChallenges == 46)
                {
                    if (rm.Challenges.CurrentChallengeId == i)
                    {
                        allChallenges[i].SetState(UIChallengeState.Current);
                    }
                    else
                    {
                        allChallenges[i].SetState(UIChallengeState.Active);
                    }
                } 
                else if (i == rm.Challenges.CountOpenChallenges - 1)
                {
                    allChallenges[i].SetState(UIChallengeState.Current);
                }
                else if (i < rm.Challenges.CountOpenChallenges - 1)
                {
                    allChallenges[i].SetState(UIChallengeState.Active);
                }
                else
                {
                    allChallenges[i].SetState(UIChallengeState.NotActive);
                }
            }
        }

        public void OnSelectLevel(UIChallengeLevel level)
        {
            // NotActive buttons fall through to the negative click and change no state.
            if (level.UiChallengeState != UIChallengeState.NotActive)
            {
                // The mode must be set first because the environment lookups below take
                // CurrentGameMode as their argument.
                ResourceManager.Instance.CurrentGameMode = GameMode.challenges;
                ResourceManager.Instance.Challenges.CurrentChallengeId = level.Id;

                ResourceManager.Instance.HammerPowerUp.IsUse = false;
                ResourceManager.Instance.X2PowerUp.IsUse = false;
                
                // Only the newest open challenge can resume: it loads its saved board and shows
                // the grid loader when a saved environment exists and is not finished. A finished
                // or missing save, or any older challenge, restarts from scratch.
                if (level.Id == ResourceManager.Instance.Challenges.CountOpenChallenges - 1)
                {
                    if (ResourceManager.Instance.GameEnvironment.IssetEnviroment(ResourceManager.Instance.CurrentGameMode, level.Id.ToString()))
                    {
                        if (!GameEnvironmentManager.IsFinishedEnviroment(ResourceManager.Instance.CurrentGameMode, level.Id.ToString()))
                        {
                            game.Load();
                            game.SetGameState(new StateEntity(State.LoaderGrid));
                        }
                        else
                        {
                            game.Restart();
                        }
                    }
                    else
                    {
                        game.Restart();
                    }
                }
                else
                {
                    game.Restart();
                }

                sound.PlaySound("UIClick");
            }
            else
            {
                sound.PlaySound("UINegativeClick");
            }
        }
        
        public void ClickClose()
        {
            game.SetGameState(new StateEntity(State.Menu));
        }
    }
}
