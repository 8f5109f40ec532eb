/*
 * Shows a small panel with the current challenge's title and task during the challenges mode, and
 * animates it between an expanded and a collapsed width. GameManager events drive it: a new or
 * restarted game shows and expands the panel in challenges mode and hides it otherwise, loading a
 * game hides it, and taking an item collapses it. Only one DOTween sequence is kept, and each new
 * animation first stops the one still playing. When the task names a number, that number is drawn
 * as a grid item placed over a blank gap in the text.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

namespace PririRix.TwoForTwo
{
    public class UISmallChallenges : MonoBehaviour
    {
        [SerializeField] private Assets.Scripts.Synonia.GameManager game;
        [SerializeField] private RectTransform root;
        [SerializeField] private RectTransform innerContent;
        [SerializeField] private RectTransform descRoot;
        [SerializeField] private TextMeshProUGUI title;
        [SerializeField] private TextMeshProUGUI task;
        [SerializeField] private TextMeshProUGUI taskStub;
        [SerializeField] private UIGridItem gridItem; //для заданий с 2048

        /// <summary>
        /// The animation started last, kept so the next one can stop it instead of competing for
        /// the same size and position.
        /// </summary>
        private Sequence currentSq;

        private void OnEnable()
        {
            game.OnStartGame += GameManager_OnStartGame;
            game.OnLoadGame += GameManager_OnLoadGame;
            game.OnRestartGame += GameManager_OnRestartGame;
            game.OnStartTakeItem += GameManager_OnStartTakeItem;
        }

        private void OnDisable()
        {
            if (game != null)
            {
                game.OnStartGame -= GameManager_OnStartGame;
                game.OnLoadGame -= GameManager_OnLoadGame;
                game.OnRestartGame -= GameManager_OnRestartGame;
                game.OnStartTakeItem -= GameManager_OnStartTakeItem;
            }
        }

        private void GameManager_OnRestartGame()
        {
            if (ResourceManager.Instance.CurrentGameMode == Assets.Scripts.Synonia.GameMode.challenges)
            {
                root.gameObject.SetActive(true);
                UpdateChallengeText();
                title.rectTransform.anchoredPosition = new Vector2(0, 63);
                // Expanded layout: the title sits at y 63 and the inner width is 560 plus half of
                // the root's width beyond 516. Example: a root 716 wide gives spaceX 100 and a
                // width of 660.
                float spaceX = (root.rect.width - 516) / 2;
                innerContent.sizeDelta = new Vector2(560 + spaceX, 90);
            }
            else
            {
                root.gameObject.SetActive(false);
            }
        }

        private void GameManager_OnStartTakeItem()
        {
            if (ResourceManager.Instance.CurrentGameMode == Assets.Scripts.Synonia.GameMode.challenges)
            {
                // Kill(false) stops the sequence where it is without jumping to its end, so the
                // new tweens start from the current size and position.
                if (currentSq != null && currentSq.IsPlaying())
                {
                    currentSq.Kill(false);
                }

                currentSq = DOTween.Sequence();
                currentSq.Insert(0, title.rectTransform.DOAnchorPosY(300, .4f));
                // Collapsed layout: width 158 with the title moved up to y 300, both over 0.4 s.
                currentSq.Insert(0, innerContent.DOSizeDelta(new Vector2(158, 90), .4f));
            }
        }

        private void GameManager_OnLoadGame()
        {
            root.gameObject.SetActive(false);
        }

        private void GameManager_OnStartGame()
        {
            // A new game is laid out the same way as a restart.
            GameManager_OnRestartGame();
        }

        public void ClickShow()
        {
            if (currentSq != null && currentSq.IsPlaying())
            {
                currentSq.Kill(false);
            }

            UpdateChallengeText();
            float spaceX = (root.rect.width - 516) / 2;

            currentSq = DOTween.Sequence();

            // A width above 159 means expanded or still animating. The collapsed width is 158, so
            // a fully collapsed panel takes the expand branch.
            if (innerContent.sizeDelta.x > 159)
            {
                currentSq.Insert(0, innerContent.DOSizeDelta(new Vector2(158, 90), .4f));
                currentSq.Insert(0, title.rectTransform.DOAnchorPosY(300, .4f));
                currentSq.OnComplete(() =>
                {
                    // Snaps to the exact collapsed size so the next click's width test sees 158.
                    innerContent.sizeDelta = new Vector2(158, 90);
                });
            }
            else
            {
                // Expands over 0.4 s, holds until the 2 s mark, then collapses over 0.4 s. The
                // task stays fully shown for about 1.6 s, and the sequence ends at 2.4 s.
                currentSq.Insert(0, innerContent.DOSizeDelta(new Vector2(560 + spaceX, 90), .4f));
                currentSq.Insert(0, title.rectTransform.DOAnchorPosY(63, .4f));

                currentSq.Insert(2, innerContent.DOSizeDelta(new Vector2(158, 90), .4f));
                currentSq.Insert(2, title.rectTransform.DOAnchorPosY(300, .4f));

                currentSq.OnComplete(() =>
                {
                    innerContent.sizeDelta = new Vector2(158, 90);
                });
            }
        }

        private void UpdateChallengeText()
        {
            Challenge current = ResourceManager.Instance.Challenges.CurrentChallenge;

            // For these five types, the number in the description is drawn as a grid item instead
            // of text. ConnectXAmountOfYNumberInOneMove shows Y; the other four show X.
            if (current.Type == ChallengeType.ReachNumberX
                || current.Type == ChallengeType.ReachNumberXInYMoves
                || current.Type == ChallengeType.ReachNumberXInLessThanYSeconds
                || current.Type == ChallengeType.MoveDownNumberX
                || current.Type == ChallengeType.ConnectXAmountOfYNumberInOneMove)
            {
                if (current.Type == ChallengeType.ConnectXAmountOfYNumberInOneMove)
                {
                    // Every occurrence of the number becomes seven spaces; the grid item is placed
                    // over the first gap.
                    string stubDesc = ResourceManager.Instance.Challenges
                                    .CurrentChallenge.Description.Replace(current.Y.ToString(), "       ");

                    // taskStub lays out the gapped text to read character positions. The
                    // bottom-right corner of the gap's fifth character (charIndex + 4), shifted by
                    // (-2, 18), positions the grid item.
                    TMP_TextInfo taskTextInfo = taskStub.GetTextInfo(stubDesc);

                    int charIndex = stubDesc.IndexOf("       ");
                    Vector3 pos = taskTextInfo.characterInfo[charIndex + 4].bottomRight;

                    gridItem.RectTr.anchoredPosition = pos + new Vector3(-2, 18);

                    gridItem.gameObject.SetActive(true);

                    // Drawn with the default skin, whatever skin is equipped.
                    gridItem.UpdateValues(ResourceManager.Instance.Skins.DefaultSkin, current.Y);

                    task.SetText(stubDesc);
                }
                else
                {
                    string stubDesc = ResourceManager.Instance.Challenges
                                    .CurrentChallenge.Description.Replace(current.X.ToString(), "       ");

                    TMP_TextInfo taskTextInfo = taskStub.GetTextInfo(stubDesc);

                    int charIndex = stubDesc.IndexOf("       ");
                    Vector3 pos = taskTextInfo.characterInfo[charIndex + 4].bottomRight;

                    gridItem.RectTr.anchoredPosition = pos + new Vector3(-2, 18);

                    gridItem.gameObject.SetActive(true);

                    gridItem.UpdateValues(ResourceManager.Instance.Skins.DefaultSkin, current.X);

                    task.SetText(stubDesc);
                }
            }
            else
            {
                gridItem.gameObject.SetActive(false);
                task.SetText(ResourceManager.Instance.Challenges.CurrentChallenge.Description);
            }

            int challengeId = ResourceManager.Instance.Challenges.CurrentChallengeId;
            string levelLang = string.Empty;


            // Difficulty follows the overall challenge id: below 15 is easy, 15 to 29 is medium,
            // and 30 or more is hard. Example: id 20 gives ChallengeMedium.
            if (challengeId < 15)
            {
                levelLang = "ChallengeEasy";
            }
            else
            {
                if (challengeId < 30)
                {
                    levelLang = "ChallengeMedium";
                }
                else
                {
                    levelLang = "ChallengeHard";
                }
            }

            string level = Lang.LangManager.Instance.Get(levelLang);
            // The level number is the one-based position within the section. Example: a section
            // index of 0 prints 1.
            string fullName = level + " " + Lang.LangManager.Instance.Get("ChallengeLevel") + " " +
                            (ResourceManager.Instance.Challenges.CurrentChallengeIdInSection + 1);

            title.SetText(fullName.ToUpper());
        }
    }
}
