/*
 * Runs the popup shown when a new best tile number is reached. UpdateValues sets the title and a
 * star reward derived from the number, and may show the already doubled reward; otherwise a
 * rewarded video can double it once. ClickContinue credits the stars when the popup actually
 * hides, after an interstitial unless a rewarded video was already shown, and plays a star that
 * flies to the top counter.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using PririRix.Lang;

namespace PririRix.TwoForTwo
{
    public class UIReachedStar : UIPopup
    {
        private const string REACHED_STAR_POPUP_RWD = "REACHED_STAR_POPUP_RWD";

        [SerializeField]
        private UIController uiController;
        [SerializeField]
        private Text titleText;
        [SerializeField]
        private Text starValueText;
        [SerializeField]
        private Button rwdBtn;
        [SerializeField]
        private GameObject animStarGameObject;
        [SerializeField]
        private RectTransform topStarIcon;

        private int addedStars;
        /// <summary>
        /// Reset on each enable; set after any rewarded video ends, completed or not, so that
        /// ClickContinue skips the interstitial.
        /// </summary>
        private bool isAlreadyLookedAd = false;

        private void OnEnable()
        {
            isAlreadyLookedAd = false;
        }

        public void UpdateValues(int num, bool isAlreadyRwd = false)
        {
            titleText.text = ConvertNumberToSystem(num) + " " + LangManager.Instance.Get("Reached");

            // The reward grows with log2 of the number: 2048 gives 11, minus 3 is 8, so (8 - 5) *
            // 5 = 15 stars, and 65536 gives 40. At 256 and below the clamp holds the value at 5,
            // giving 0 stars.
            float starCount = Mathf.Log(num, 2);
            starCount = Mathf.Clamp(starCount - 3, 5, starCount);
            addedStars = Mathf.RoundToInt((starCount - 5) * 5);
            starValueText.text = addedStars.ToString();

            // An already rewarded popup shows the doubled amount and disables the video button.
            if (isAlreadyRwd)
            {
                rwdBtn.interactable = false;
                addedStars *= 2;
                starValueText.text = addedStars.ToString();
            }
            else
            {
                rwdBtn.interactable = PublishingService.Instance.IsRewardedVideoReady();

                if (PublishingService.Instance.IsRewardedVideoReady())
                {
                    GameAnalytics.Instance.TrackRVImpression("X2STARS");
                    DeltaDNAAnalytics.Instance.TrackRVImpression(ResourceManager.Instance, "reached best number", "x2 coins");
                }
            }
        }

        /// <summary>
        /// Abbreviates by truncating integer division: 1500 becomes 1K and 2500000 becomes 2M;
        /// 1000000000 and above print in full.
        /// </summary>
        private string ConvertNumberToSystem(int number)
        {
            if (number < 1000)
            {
                return number.ToString();
            }
            else if (number < 1000000)
            {
                number /= 1000;
                return number + "K";
            }
            else if (number < 1000000000)
            {
                number /= 1000000;
                return number + "M";
            }

            return number.ToString();
        }

        public void ClickAddStarsAfterRwd()
        {
            // The flag is cleared before the video and set to 1 only when it completes.
            PlayerPrefs.SetInt(REACHED_STAR_POPUP_RWD, 0);

            if (PublishingService.Instance.IsRewardedVideoReady())
            {
                GameAnalytics.Instance.TrackRV("X2STARS");
                DeltaDNAAnalytics.Instance.TrackRVClicked(ResourceManager.Instance, "reached best number", "x2 coins");

                PublishingService.Instance.ShowRewardedVideo(delegate (bool isComplete)
                {
                    if (isComplete)
                    {
                        addedStars *= 2;
                        starValueText.text = addedStars.ToString();

                        GameAnalytics.Instance.TrackRVComplete("X2STARS");
                        DeltaDNAAnalytics.Instance.TrackRVWatched(ResourceManager.Instance, "reached best number", "x2 coins");
                        PlayerPrefs.SetInt(REACHED_STAR_POPUP_RWD, 1);
                    }

                    isAlreadyLookedAd = true;
                });

                // The button is disabled as soon as the video is requested, so it cannot be
                // pressed twice.
                rwdBtn.interactable = false;
            }
        }

        public void ClickContinue()
        {
            // Stars are added only when the popup really closes; with an interstitial they arrive
            // in its callback, while the analytics call below runs at once.
            if (isAlreadyLookedAd)
            {
                CollectStarsOnClose();
            }
            else
            {
                PublishingService.Instance.ShowSceneTransitionInterstitial(CollectStarsOnClose);
            }

            DeltaDNAAnalytics.Instance.TrackReceiveCoins(ResourceManager.Instance, addedStars, "Reward coins after reached best number", "reward");
        }

        /// <summary>
        /// Stars are credited and the fly animation played only when AnimHideReachedStarPopup
        /// returns true.
        /// </summary>
        private void CollectStarsOnClose()
        {
            if (uiController.AnimHideReachedStarPopup())
            {
                AnimCollectStars();
                ResourceManager.Instance.Stars += addedStars;
            }
        }

        /// <summary>
        /// Spawns a pooled star at the world origin that scales to 0.2, holds, then shrinks to
        /// 0.15, while it moves one unit up-left and then to the top star icon over one second,
        /// after which it returns to the pool.
        /// </summary>
        private void AnimCollectStars()
        {
            GameObject starGridObject = TrashMan.spawn(animStarGameObject);
            starGridObject.transform.position = Vector3.zero;
            DG.Tweening.DOTween.Sequence().Append(starGridObject.transform.DOScale(0.2f, 0.1f)).Append(starGridObject.transform.DOScale(0.2f, 0.3f)).Append(starGridObject.transform.DOScale(0.15f, 0.1f));
            DG.Tweening.DOTween.Sequence().Append(starGridObject.transform.DOMove(starGridObject.transform.position - new Vector3(1f, -1f, 0f), 0.5f)).SetEase(DG.Tweening.Ease.OutSine).Append(starGridObject.transform.DOMove(topStarIcon.transform.position, 0.5f)).OnComplete(delegate {
                TrashMan.despawn(starGridObject);
            });
        }
    }
}
