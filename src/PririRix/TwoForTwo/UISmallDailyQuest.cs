/*
 * A small daily-quest button that shows either the time left or how many of five letters are open,
 * and opens the DailyQuest state. It listens to the daily quest manager for letters, words and
 * time ticks, and to the GameManager for state changes. Its content is hidden in the sec60, sec120
 * and challenges modes. A looping wiggle of the icon is built paused in Start and plays only while
 * the quest is in its Reward state.
 */
using Assets.Scripts.Synonia.Data;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace PririRix.TwoForTwo
{
    public class UISmallDailyQuest : MonoBehaviour
    {
        [SerializeField] private Assets.Scripts.Synonia.GameManager game;
        [SerializeField] private SoundManager sound;
        [SerializeField] private RectTransform innerRectTr;

        [SerializeField] private RectTransform icon;
        [SerializeField] private Text text;
        [SerializeField] private UIController uiController;

        private ResourceManager rm;
        private Sequence animSq;

        private void Awake()
        {
            // Cached in Awake because OnEnable, which runs before Start, subscribes through it.
            rm = ResourceManager.Instance;
        }

        private void Start()
        {
            animSq = DOTween.Sequence();

            animSq.Append(icon.DOLocalRotate(new Vector3(0, 0, 5), .15f));
            animSq.Append(icon.DOLocalRotate(new Vector3(0, 0, -5), .3f));
            animSq.Append(icon.DOLocalRotate(new Vector3(0, 0, 3), .15f));
            animSq.Append(icon.DOLocalRotate(new Vector3(0, 0, 0), .1f));
            // The last step turns to 0 while already at 0, acting as a 1.2 s rest. One loop lasts
            // 1.9 s, and SetLoops(-1) repeats it without end.
            animSq.Append(icon.DOLocalRotate(new Vector3(0, 0, 0), 1.2f));

            animSq.SetLoops(-1);

            // Starts paused; only OnUpdateTime plays or pauses it.
            animSq.Pause();
        }

        private void OnEnable()
        {
            rm.DailyQuest.OnOpenedWord += DailyQuestManager_OnOpenedWord;
            rm.DailyQuest.OnUpdateTime += DailyQuestManager_OnUpdateTime;
            rm.DailyQuest.OnOpenedLetter += DailyQuestManager_OnOpenedLetter;

            game.OnChangeGameState += GameManager_OnChangeGameState;

            UpdateText();
            // Applies the current mode at once instead of waiting for the next change. The handler
            // ignores the previous state, so a default is passed.
            GameManager_OnChangeGameState(game.GetGameState(), default(StateEntity));
        }

        private void OnDisable()
        {
            if (!ResourceManager.IsNull)
            {
                rm.DailyQuest.OnOpenedWord -= DailyQuestManager_OnOpenedWord;
                rm.DailyQuest.OnUpdateTime -= DailyQuestManager_OnUpdateTime;
                rm.DailyQuest.OnOpenedLetter -= DailyQuestManager_OnOpenedLetter;
            }

            game.OnChangeGameState -= GameManager_OnChangeGameState;
        }

        private void GameManager_OnChangeGameState(StateEntity current, StateEntity prev)
        {
            bool isListMode = ResourceManager.Instance.CurrentGameMode == Assets.Scripts.Synonia.GameMode.sec60
                            || ResourceManager.Instance.CurrentGameMode == Assets.Scripts.Synonia.GameMode.sec120
                            || ResourceManager.Instance.CurrentGameMode == Assets.Scripts.Synonia.GameMode.challenges;

            innerRectTr.gameObject.SetActive(!isListMode);
        }

        private void DailyQuestManager_OnOpenedWord(string word)
        {
            // The state switch happens 0.2 s later, and only if the game is not over at that
            // moment.
            DOVirtual.DelayedCall(.2f, () =>
            {
                if (!game.IsGameOver)
                {
                    game.SetGameState(new StateEntity(State.DailyQuest));
                }
            });
        }

        private void DailyQuestManager_OnUpdateTime()
        {
            UpdateText();

            if (rm.DailyQuest.State == DailyQuestState.Reward)
            {
                animSq.Play();
            }
            else
            {
                // Pausing alone would leave the icon at whatever angle the wiggle had reached, so
                // the rotation is reset first.
                icon.localEulerAngles = Vector3.zero;
                animSq.Pause();
            }
        }

        private void UpdateText()
        {
            if (rm.DailyQuest.State == DailyQuestState.Timeout)
            {
                text.text = rm.DailyQuest.PrintTime;
            }
            else
            {
                text.text = rm.DailyQuest.GetOpenLettersCount() + " / 5";
            }
        }

        private void DailyQuestManager_OnOpenedLetter(int openLetters)
        {
            text.text = rm.DailyQuest.GetOpenLettersCount() + " / 5";
            Sequence sq = DOTween.Sequence();
            // A 0.6 s pulse grows to 1.2 in 0.3 s and returns. X uses negative values, so the
            // widget ends at an X scale of -1, mirrored horizontally.
            sq.Insert(0, innerRectTr.DOScaleX(-1.2f, .3f));
            sq.Insert(.3f, innerRectTr.DOScaleX(-1, .3f));

            sq.Insert(0, innerRectTr.DOScaleY(1.2f, .3f));
            sq.Insert(.3f, innerRectTr.DOScaleY(1, .3f));

            DOVirtual.DelayedCall(.2f, () =>
            {
                // Only the first opened letter opens the quest screen on its own, 0.2 s later and
                // only if the game is still running.
                if (rm.DailyQuest.GetOpenLettersCount() == 1 && !game.IsGameOver)
                {
                    game.SetGameState(new StateEntity(State.DailyQuest));
                }
            });
        }

        public void Click()
        {
            if (game.IsGameOver)
            {
                sound.PlaySound("UINegativeClick");
                return;
            }

            // Refused until the UI controller reports it has launched.
            if (!uiController.IsAlreadyLaunch)
            {
                sound.PlaySound("UINegativeClick");
                return;
            }

            game.SetGameState(new StateEntity(State.DailyQuest));
            sound.PlaySound("UIClick");
            GameAnalytics.Instance.TrackWordChallengeButtonClick(rm.DailyQuest.GetOpenLettersCount());
        }
    }
}
