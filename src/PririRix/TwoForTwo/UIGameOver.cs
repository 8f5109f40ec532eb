/*
 * End-of-game popup. Each opening counts the score up, shows the last screenshot, and recreates
 * the grid items for this game's highest cell and for the best cell. It also sets up the
 * rewarded-video and store buttons, may queue the rate-us window, and shakes the home button while
 * both the 3x3 and 4x4 best values are 0. It can also open the starter pack. Restart and home go
 * through a transition interstitial, and a watched video adds 25 stars and rechecks the store
 * button pulse.
 */
using Assets.Scripts.Synonia;
using Assets.Scripts.Synonia.Grid;
using DG.Tweening;
using PririRix.Lang;
using UnityEngine;
using UnityEngine.UI;

namespace PririRix.TwoForTwo
{
    public class UIGameOver : UIPopup
    {
        [SerializeField] private UIController uiController;
        [SerializeField] protected GameManager game;
        [SerializeField] private Text currentScore;
        [SerializeField] private Image screenshotImage;

        [SerializeField] private Button rwdAddStarsBtn;
        [SerializeField] private Image rwdStarsIcon;

        [SerializeField] private Button storeBtn;
        [SerializeField] private RectTransform storeBtnRectTr;

        [SerializeField] private RectTransform rootLastNum;
        [SerializeField] private RectTransform rootBestNum;

        [SerializeField] private RectTransform homeRectTr;

        [Header("Screenshot")]
        [SerializeField] private Image fullScreenshotRect;
        [SerializeField] private Image fullScreenshotImage;

        /// <summary>
        /// Sprite built from GameManager.CurrTextureScreenshot, kept between openings so the
        /// full-screen view can reuse it.
        /// </summary>
        private Sprite screenshotSprite;
        /// <summary>
        /// Looping scale pulse of the store button; it is killed before each recheck so only one
        /// runs.
        /// </summary>
        private Tweener storeBtnTweener;
        private UIGridItem uiGridItemLast;
        private UIGridItem uiGridItemBest;
        /// <summary>
        /// Looping shake of homeRectTr.
        /// </summary>
        private Sequence animSq;

        /// <summary>
        /// True while the full-screen screenshot overlay is shown.
        /// </summary>
        public bool IsShowFullscreenshot
        {
            get {

                return fullScreenshotRect.gameObject.activeSelf;
            }
        }

        void Start()
        {
            Sequence s = DOTween.Sequence();
            s.Append(homeRectTr.DOLocalRotate(new Vector3(0f, 0f, 3f), .15f));
            s.Append(homeRectTr.DOLocalRotate(new Vector3(0f, 0f, -3f), .3f));
            s.Append(homeRectTr.DOLocalRotate(new Vector3(0f, 0f, 1f), .15f));
            s.Append(homeRectTr.DOLocalRotate(new Vector3(0f, 0f, 0f), .1f));
            s.Append(homeRectTr.DOLocalRotate(new Vector3(0f, 0f, 0f), 1.2f));
            s.SetLoops(-1, LoopType.Restart);
            s.Pause();
        }

        protected virtual void OnEnable()
        {
            currentScore.text = "0";
            currentScore.rectTransform.DOScale(1.2f, 0.3f).SetDelay(0.5f);
            // The text starts at "0" and is handed to a coroutine with 0, CurrentScore, 1f and
            // 0.5f, while the text grows to 1.2 scale after a 0.5 s delay.
            StartCoroutine(Helpers.AnimRouletteNumberText(currentScore, 0, ResourceManager.Instance.CurrentScore, 1f, 0.5f));
            if (GameManager.CurrTextureScreenshot != null)
            {
                // The sprite of the previous opening is freed before a new one is made.
                if (screenshotSprite != null)
                {
                    Destroy(screenshotSprite);
                }
                screenshotSprite = Sprite.Create(GameManager.CurrTextureScreenshot, Rect.MinMaxRect(0, 0, GameManager.CurrTextureScreenshot.width, GameManager.CurrTextureScreenshot.height), new Vector2(0.5f, 0.5f));
                screenshotImage.sprite = screenshotSprite;
                // The height is fixed at 262 and the width keeps the texture's aspect, then both
                // are scaled by 1.2 (314.4 = 262 × 1.2); e.g. a 1080 × 1920 texture gives newX
                // 147.375 and a size of about 176.9 × 314.4.
                float newX = GameManager.CurrTextureScreenshot.width * 262f / GameManager.CurrTextureScreenshot.height;
                screenshotImage.rectTransform.sizeDelta = new Vector2(newX * 1.2f, 314.4f);
            }            
            if (PublishingService.Instance.IsRewardedVideoReady())
            {
                rwdAddStarsBtn.interactable = true;
                // The icon is given the button's normal or disabled tint by hand.
                rwdStarsIcon.color = rwdAddStarsBtn.colors.normalColor;
                GameAnalytics.Instance.TrackRVImpression("COINS");
                DeltaDNAAnalytics.Instance.TrackRVImpression(ResourceManager.Instance, "finish game window", "add more coins");
            }
            else
            {
                rwdAddStarsBtn.interactable = false;
                rwdStarsIcon.color = rwdAddStarsBtn.colors.disabledColor;
            }
            UpdateStoreBtn();
            // Both items are recreated on every opening, and the old ones are destroyed first so
            // they don't accumulate.
            if (uiGridItemLast != null)
            {
                Destroy(uiGridItemLast.gameObject);
            }
            if (uiGridItemBest != null)
            {
                Destroy(uiGridItemBest.gameObject);
            }
            // Needs a GridMatch in the scene; its CurrMaxElement is shown as this game's result.
            int currentCell = FindObjectOfType<GridMatch>().CurrMaxElement;
            Skin currentSkin = ResourceManager.Instance.Skins.DefaultSkin;
            uiGridItemLast = Instantiate(currentSkin.UIItemPrefab);
            uiGridItemLast.transform.SetParent(rootLastNum, false);
            uiGridItemLast.UpdateValues(currentSkin, currentCell);

            uiGridItemBest = Instantiate(currentSkin.UIItemPrefab);
            uiGridItemBest.transform.SetParent(rootBestNum, false);
            // With no stored best (0), the current game's cell is shown as the best.
            if (ResourceManager.Instance.BestCellNum == 0)
            {
                uiGridItemBest.UpdateValues(currentSkin, currentCell);
            }
            else
            {
                uiGridItemBest.UpdateValues(currentSkin, ResourceManager.Instance.BestCellNum);
            }
            // E.g. reaching 512 with RateUsValue 0 or 1 opens the rate-us window one second later.
            if (currentCell >= 512 && ResourceManager.Instance.RateUsValue <= 1)
            {
                DOVirtual.DelayedCall(1, uiController.ShowRateUsWindow);
            }

            if (ResourceManager.Instance.BestCellNums[GameMode.m4x4.ToString()] == 0 && ResourceManager.Instance.BestCellNums[GameMode.m3x3.ToString()] == 0)
            {
                // The shake of an earlier opening is ended first, so only one loops.
                animSq.Kill();
                animSq = DOTween.Sequence();
                // The shake turns to 3°, -3°, 1° and 0° over 0.7 s, then holds still for 1.2 s
                // before it loops forever.
                animSq.Append(homeRectTr.DOLocalRotate(new Vector3(0f, 0f, 3f), .15f));
                animSq.Append(homeRectTr.DOLocalRotate(new Vector3(0f, 0f, -3f), .3f));
                animSq.Append(homeRectTr.DOLocalRotate(new Vector3(0f, 0f, 1f), .15f));
                animSq.Append(homeRectTr.DOLocalRotate(new Vector3(0f, 0f, 0f), .1f));
                animSq.Append(homeRectTr.DOLocalRotate(new Vector3(0f, 0f, 0f), 1.2f));
                animSq.SetLoops(-1, LoopType.Restart);
            }
            else
            {
                // Once either mode has a best, a running shake is killed without completing and
                // the rotation is reset to zero.
                if (animSq != null && animSq.IsPlaying())
                {
                    animSq.Kill(false);
                    homeRectTr.transform.localEulerAngles = Vector3.zero;
                }
            }
            Debug.Log("ResourceManager.Instance.StartedPack.IsCreated: " + ResourceManager.Instance.StarterPack.IsCreated + ", ResourceManager.Instance.StartedPack: " + ResourceManager.Instance.StarterPack.IsFinished);
            // Runs only when the pack is neither created nor finished: it is created now, and half
            // a second later the session flag is set and the game switches to the StartedPack
            // state.
            if (!ResourceManager.Instance.StarterPack.IsCreated && !ResourceManager.Instance.StarterPack.IsFinished)
            {
                ResourceManager.Instance.StarterPack.Create();

                DOVirtual.DelayedCall(0.5f, () =>
                {
                    ResourceManager.Instance.StarterPack.IsShowInCurrentSession = true;
                    game.SetGameState(new StateEntity(State.StartedPack));
                });
            }
        }

        /// <summary>
        /// Shortens with integer division, so extra digits are dropped: 999 stays "999", 1500
        /// becomes "1K", 2345678 becomes "2M", and from 1,000,000,000 up the plain number is
        /// returned.
        /// </summary>
        private string ConvertNumberToSystem(int number)
        {
            if (number < 1000)
            {
                return number.ToString();
            }
            if (number < 1000000)
            {
                number = number / 1000;
                return number + "K";
            }
            if (number < 1000000000)
            {
                number = number / 1000000;
                return number + "M";
            }
            return number.ToString();
        }

        private void UpdateStoreBtn()
        {
            if (storeBtnTweener != null)
            {
                storeBtnTweener.Kill();
                storeBtnRectTr.localScale = Vector3.one;
            }

            // The store button pulses to 1.04 scale and back every 0.4 s only while Stars is at
            // least 100 and not all skins are bought.
            if (ResourceManager.Instance.Stars >= 100 && !ResourceManager.Instance.Skins.IsBuyAllSkins())
            {
                storeBtnTweener = storeBtnRectTr.DOScale(1.04f, 0.4f).SetLoops(-1, LoopType.Yoyo);
            }
        }

        public void ClickRestartGame()
        {
            PublishingService.Instance.ShowSceneTransitionInterstitial(() =>
            {
                game.Restart();
                GameAnalytics.Instance.TrackInterstitial();
            });
        }

        public void ClickHome()
        {            
            PublishingService.Instance.ShowSceneTransitionInterstitial(() =>
            {
                game.SetGameState(new StateEntity(State.Menu));
                GameAnalytics.Instance.TrackInterstitial();
            });
        }

        public void ClickShowRwdAd()
        {
            // The button is disabled before the video starts and stays so until the next opening,
            // so the reward can be claimed once per opening.
            rwdAddStarsBtn.interactable = false;
            rwdStarsIcon.color = rwdAddStarsBtn.colors.disabledColor;
            GameAnalytics.Instance.TrackRV("COINS");
            DeltaDNAAnalytics.Instance.TrackRVClicked(ResourceManager.Instance, "finish game window", "add more coins");
            PublishingService.Instance.ShowRewardedVideo((isComplete) =>
            {
                if (isComplete)
                {
                    // The store pulse is rechecked because the 25 added stars may lift Stars to
                    // 100 or more.
                    ResourceManager.Instance.Stars += 25;
                    UpdateStoreBtn();
                    GameAnalytics.Instance.TrackRVComplete("COINS");
                    DeltaDNAAnalytics.Instance.TrackRVWatched(ResourceManager.Instance, "finish game window", "add more coins");
                    DeltaDNAAnalytics.Instance.TrackReceiveCoins(ResourceManager.Instance, 25, "Reward coins for watched RV", "RV");
                }
            });
        }

        public void ShowFullScreenshot()
        {
            // Reuses the sprite made in OnEnable; HideFullScreenshot clears this reference again.
            fullScreenshotImage.sprite = screenshotSprite;
            fullScreenshotRect.gameObject.SetActive(true);
        }

        public void HideFullScreenshot()
        {
            fullScreenshotRect.gameObject.SetActive(false);
            fullScreenshotImage.sprite = null;
        }
    }
}
