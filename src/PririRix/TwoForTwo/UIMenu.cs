/*
 * Drives the main menu window. On each enable it rebuilds the best-score tile and refreshes the
 * rewarded-video button, the new-skins sticker, the no-ads button and the starter-pack banner. It
 * also subscribes to events on the game manager, the resource manager and the starter pack, and
 * OnDisable removes those subscriptions. A coroutine started on enable polls once a second so the
 * rewarded button follows network and ad readiness. The public Click, Show and Buy methods are
 * button handlers that switch game states, open popups, start ads or purchases, and send analytics
 * events. The starter-pack banner slides between x -216 and 0 on enable, on disable and when the
 * pack finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Synonia;
using DG.Tweening;
using Assets.Scripts.Synonia.Data;
using PririRix.Lang;
using TMPro;

namespace PririRix.TwoForTwo
{
    public class UIMenu : UIWindow
    {
        [SerializeField] private GameManager gameManager;
        [SerializeField] private GameSkins gameSkins;
        [SerializeField] private UIController uiContoller;
        [SerializeField] private SoundManager soundManager;
        [SerializeField] private Purchaser purchaser;

        [Header("Best score")]
        [SerializeField] private GameObject bestCellPanel;
        [SerializeField] private Transform rootBestCellNum;

        [Header("Rewarded")]
        [SerializeField] private Button rewardedBtn;

		[Header("Started Pack")]
		[SerializeField] private RectTransform startedPackRectTransform;
		[SerializeField] private TextMeshProUGUI startedPackTimer;
		
        [Header("Other")]
        [SerializeField] private GameObject stikerNewSkins;
        [SerializeField] private Button isNoAdsButton;
        [SerializeField] private Text isNoAdsText;
        [SerializeField] private Color32 activeColorIsNoAds;
        [SerializeField] private Color32 disableColorIsNoAds;

        [SerializeField] private RectTransform gameSavedMessage;

        /// <summary>
        /// Cached in Awake, which runs before the first OnEnable. OnEnable and
        /// StartedPack_OnUpdateTime read through this field, while the rest of the class calls
        /// ResourceManager.Instance directly.
        /// </summary>
        private ResourceManager rm;

        /// <summary>
        /// The best-score tile created in OnEnable. It is kept so each enable destroys the previous
        /// tile instead of adding another under rootBestCellNum.
        /// </summary>
        private UIGridItem bestNumItem;

        private void Awake()
        {
            rm = ResourceManager.Instance;

        }

        private void OnEnable()
        {
            gameManager.OnChangeGameState += GameManager_OnChangeGameState;

            ResourceManager.Instance.OnChangeIsNoAds += ResourceManager_OnChangeIsNoAds;

            ResourceManager.Instance.StarterPack.OnUpdateTime += StartedPack_OnUpdateTime;
            ResourceManager.Instance.StarterPack.OnFinished += StartedPack_OnFinished;

            if (bestNumItem != null)
                Destroy(bestNumItem.gameObject);

            // The m5x5 best score, looked up by the enum's name, decides the panel. A value above
            // zero shows it with a tile built from the default skin's prefab, and zero or less
            // hides it.
            if (rm.BestCellNums[GameMode.m5x5.ToString()] > 0)
            {
                bestCellPanel.SetActive(true);
                Skin skin = rm.Skins.DefaultSkin;
                bestNumItem = Instantiate(skin.UIItemPrefab);
                // Passing false as worldPositionStays keeps the prefab's local layout inside the
                // root instead of preserving its world position.
                bestNumItem.transform.SetParent(rootBestCellNum, false);
                bestNumItem.UpdateValues(skin, rm.BestCellNums[GameMode.m5x5.ToString()]);
            }
            else
            {
                bestCellPanel.SetActive(false);
            }


            // An impression is tracked only when the video is ready at the moment of enabling. The
            // polling coroutine later changes interactable without tracking anything.
            if (PublishingService.Instance.IsRewardedVideoReady())
            {
                rewardedBtn.interactable = true;
                GameAnalytics.Instance.TrackRVImpression("MAIN_MENU_COINS");
                DeltaDNAAnalytics.Instance.TrackRVImpression(ResourceManager.Instance, "main menu", "add 25 coins");
            }
            else
            {
                rewardedBtn.interactable = false;
            }

            // The sticker stays visible until all six skins with ids 11 to 16 have been used, and
            // a single unused one is enough to show it. The same check reruns on every game-state
            // change.
            stikerNewSkins.gameObject.SetActive(!(ResourceManager.Instance.Skins.IsAlreadyUsedSkin(11) &&
                ResourceManager.Instance.Skins.IsAlreadyUsedSkin(12) && ResourceManager.Instance.Skins.IsAlreadyUsedSkin(13)
                && ResourceManager.Instance.Skins.IsAlreadyUsedSkin(14) && ResourceManager.Instance.Skins.IsAlreadyUsedSkin(15)
                && ResourceManager.Instance.Skins.IsAlreadyUsedSkin(16)));

            // The loop has no exit of its own. Unity stops a behaviour's coroutines when its
            // GameObject is deactivated, which ends it.
            StartCoroutine(CheckRewardedVideoAds());
            // Called directly so the no-ads button matches the current value without waiting for
            // the event.
            ResourceManager_OnChangeIsNoAds(ResourceManager.Instance.IsNoAds);

            // The state's data dictionary may be null. A gameSavedMessage key triggers the toast,
            // whatever its value.
            if (gameManager.GetGameState().data != null)
            {
                if (gameManager.GetGameState().data.ContainsKey("gameSavedMessage"))
                {
                    gameSavedMessage.anchoredPosition = new Vector2(0, 360);
                    gameSavedMessage.gameObject.SetActive(true);
                    // Timeline: the toast slides from y 360 down to 0 between 0 and 0.5 s, holds
                    // until 1.5 s, slides back to 360 by 2.0 s, then deactivates. The start
                    // position is set first so a repeat begins off screen.
                    Sequence s = DOTween.Sequence();
                    s.Insert(0, gameSavedMessage.DOAnchorPosY(0, 0.5f));
                    s.Insert(1.5f, gameSavedMessage.DOAnchorPosY(360, 0.5f));
                    s.OnComplete(() =>
                    {
                        gameSavedMessage.gameObject.SetActive(false);
                    });
                }
            }

            // The banner appears only for a created, unfinished starter pack. The timer text is
            // filled before the slide, so the banner shows the current time as it moves in.
            if (rm.StarterPack.IsCreated && !rm.StarterPack.IsFinished)
            {
                StartedPack_OnUpdateTime();

                // Starts 216 units off to the left, then slides in to x 0 over 0.5 s; a slide-out
                // still running from the last OnDisable is ended first, so it cannot hide the banner.
                startedPackRectTransform.DOKill();
                startedPackRectTransform.anchoredPosition = new Vector2(-216, startedPackRectTransform.anchoredPosition.y);

                startedPackRectTransform.gameObject.SetActive(true);

                startedPackRectTransform.DOAnchorPosX(0, 0.5f);
            }
            else
            {
                startedPackRectTransform.gameObject.SetActive(false);
            }

        }

		/// <summary>
		/// gameManager is null-checked and ResourceManager.IsNull is checked before the singleton
		/// is touched, so neither is used when missing during teardown.
		/// </summary>
		private void OnDisable()
		{
			if (gameManager != null)
			{
				gameManager.OnChangeGameState -= GameManager_OnChangeGameState;
			}

            if(!ResourceManager.IsNull)
            { 
                ResourceManager.Instance.OnChangeIsNoAds -= ResourceManager_OnChangeIsNoAds;

                ResourceManager.Instance.StarterPack.OnUpdateTime -= StartedPack_OnUpdateTime;
                ResourceManager.Instance.StarterPack.OnFinished -= StartedPack_OnFinished;
            }

			// Starts the slide-out to x -216 and deactivates the banner when it ends. If the menu
			// is enabled again first, OnEnable kills this tween.
			if (startedPackRectTransform.gameObject.activeSelf)
			{
                startedPackRectTransform.DOAnchorPosX(-216, 0.5f).OnComplete(() =>
                {
                    startedPackRectTransform.gameObject.SetActive(false);
                });
			}
		}

        /// <summary>
        /// Checks once per second. With no network the button is always off; otherwise it follows
        /// IsRewardedVideoReady. For example, the disabling done by ClickRewardedAd lasts at most
        /// until the next tick that finds a ready video.
        /// </summary>
        private IEnumerator CheckRewardedVideoAds()
        {
            while (true)
            {
                yield return new WaitForSeconds(1);

                if (Application.internetReachability != NetworkReachability.NotReachable)
                {
                    rewardedBtn.interactable = PublishingService.Instance.IsRewardedVideoReady();
                }
                else
                {
                    rewardedBtn.interactable = false;
                }
            }
        }

        /// <summary>
        /// Both state arguments are ignored. Only the sticker is refreshed on each state change.
        /// </summary>
        private void GameManager_OnChangeGameState(StateEntity current, StateEntity prev)
        {
            stikerNewSkins.gameObject.SetActive(!(ResourceManager.Instance.Skins.IsAlreadyUsedSkin(11) &&
                ResourceManager.Instance.Skins.IsAlreadyUsedSkin(12) && ResourceManager.Instance.Skins.IsAlreadyUsedSkin(13)
                && ResourceManager.Instance.Skins.IsAlreadyUsedSkin(14) && ResourceManager.Instance.Skins.IsAlreadyUsedSkin(15)
                && ResourceManager.Instance.Skins.IsAlreadyUsedSkin(16)));
        }

        /// <summary>
        /// Every step runs inside the interstitial callback. The mode is forced to m5x5 and both
        /// power-ups are reset before the saved-environment check for that mode. A saved,
        /// unfinished environment is loaded and the LoaderGrid popup is shown, which lets the
        /// player continue or restart. Otherwise a fresh game starts, and the starter pack may be
        /// offered once per session.
        /// </summary>
        public void ClickPlayGame()
        {
            PublishingService.Instance.ShowSceneTransitionInterstitial(() =>
                {
                    ResourceManager.Instance.CurrentGameMode = GameMode.m5x5;

                    ResourceManager.Instance.HammerPowerUp.IsUse = false;
                    ResourceManager.Instance.X2PowerUp.IsUse = false;

                    if (ResourceManager.Instance.GameEnvironment.IssetEnviroment(ResourceManager.Instance.CurrentGameMode, "") &&
                        !GameEnvironmentManager.IsFinishedEnviroment(ResourceManager.Instance.CurrentGameMode, ""))
                    {
                        gameManager.Load();
                        gameManager.SetGameState(new StateEntity(State.LoaderGrid));
                    }
                    else
                    {
                        gameManager.Restart();

                        if (ResourceManager.Instance.StarterPack.IsCreated && !ResourceManager.Instance.StarterPack.IsFinished && !ResourceManager.Instance.StarterPack.IsShowInCurrentSession)
                        {
                            ResourceManager.Instance.StarterPack.IsShowInCurrentSession = true;
                            gameManager.SetGameState(new StateEntity(State.StartedPack));
                        }
                    }


                    // Tracked on both branches, after the state change.
                    GameAnalytics.Instance.TrackMainScreenClicks("classic_mode");
                });
        }

        public void ClickGameModes()
        {
            gameManager.SetGameState(new StateEntity(State.GameModes));
            GameAnalytics.Instance.TrackGameModesMenuUnlock();
            GameAnalytics.Instance.TrackMainScreenClicks("game_Modes");
        }

        public void ClickChallenges()
        {
            gameManager.SetGameState(new StateEntity(State.Challenges));
        }

        /// <summary>
        /// The button is disabled at once to block repeat clicks, and the polling coroutine turns
        /// it back on when a video is ready. Stars grow by 25 only when the callback reports
        /// completion; an unfinished view gives nothing.
        /// </summary>
        public void ClickRewardedAd()
        {
            rewardedBtn.interactable = false;

            GameAnalytics.Instance.TrackRV("MAIN_MENU_COINS");
            DeltaDNAAnalytics.Instance.TrackRVClicked(ResourceManager.Instance, "main menu", "add 25 coins");
            PublishingService.Instance.ShowRewardedVideo((bool isComplete) =>
            {
                if (isComplete)
                {
                    ResourceManager.Instance.Stars += 25;
                    GameAnalytics.Instance.TrackRVComplete("MAIN_MENU_COINS");
                    DeltaDNAAnalytics.Instance.TrackRVWatched(ResourceManager.Instance, "main menu", "add 25 coins");
                    DeltaDNAAnalytics.Instance.TrackReceiveCoins(ResourceManager.Instance, 25, "Reward coins for watched RV", "RV");
                }
            });
        }

        /// <summary>
        /// When offline, a one-button popup shows the localized NoInternetConnection text, and both
        /// of its callbacks just hide it. The click is tracked whether the device is online or not.
        /// </summary>
        public void ShowLeaderboard()
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                uiContoller.MessagePopupWindow.SetValues(UIMessagePopup.MessageType.OneBtn, LangManager.Instance.Get("NoInternetConnection"),
                    () =>
                    {
                        uiContoller.AnimHideMessagePopup();
                    },
                      () =>
                      {
                          uiContoller.AnimHideMessagePopup();
                      });

                uiContoller.AnimShowMessagePopup();
            }
            else
            {
                GameServicesIntegration.Instance.ShowLeaderboards();
            }

            GameAnalytics.Instance.TrackMainScreenClicks("leaderboards");
        }

        /// <summary>
        /// Same offline handling as ShowLeaderboard, but no main-screen click is tracked.
        /// </summary>
        public void ShowAchievements()
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                uiContoller.MessagePopupWindow.SetValues(UIMessagePopup.MessageType.OneBtn, LangManager.Instance.Get("NoInternetConnection"),
                 () =>
                 {
                     uiContoller.AnimHideMessagePopup();
                 },
                   () =>
                   {
                       uiContoller.AnimHideMessagePopup();
                   });

                uiContoller.AnimShowMessagePopup();
            }
            else
            {
                GameServicesIntegration.Instance.ShowAchievements();
            }
        }

        /// <summary>
        /// If no-ads is already owned, only a negative sound plays and nothing is tracked.
        /// Otherwise the click sound and the no_ads event fire whether or not the network is
        /// reachable, and the purchase starts only when online, with the shop source set before
        /// BuyRemoveAds is called.
        /// </summary>
        public void BuyRemoveAds()
        {
            if (ResourceManager.Instance.IsNoAds)
            {
                soundManager.PlaySound("UINegativeClick");
            }
            else
            {
                soundManager.PlaySound("UIClick");

                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    uiContoller.MessagePopupWindow.SetValues(UIMessagePopup.MessageType.OneBtn, LangManager.Instance.Get("NoInternetConnection"),
                     () =>
                     {
                         uiContoller.AnimHideMessagePopup();
                     },
                       () =>
                       {
                           uiContoller.AnimHideMessagePopup();
                       });

                    uiContoller.AnimShowMessagePopup();
                }
                else
                {
                    purchaser.SetShopSource("main menu");
                    purchaser.BuyRemoveAds();
                    DeltaDNAAnalytics.Instance.TrackShopClicked(ResourceManager.Instance, "main menu", "main menu", "com.norsano.twodots.noads", purchaser.GetMetadataByProductId("com.norsano.twodots.noads"));
                }

                GameAnalytics.Instance.TrackMainScreenClicks("no_ads");
            }
        }

        public void ClickSettingsButton()
        {
            gameManager.SetGameState(new StateEntity(State.Settings));
            GameAnalytics.Instance.TrackIAPShop();
            GameAnalytics.Instance.TrackMainScreenClicks("settings");
        }

        public void ClickShopButton()
        {
            // The click_source entry travels in the state's data dictionary, the same dictionary
            // OnEnable reads for gameSavedMessage.
            gameManager.SetGameState(new StateEntity(State.SkinsShop, new Dictionary<string, string>() { { "click_source", "main menu" } }));
            GameAnalytics.Instance.TrackIAPShop();
            GameAnalytics.Instance.TrackMainScreenClicks("skin_store");
        }

        public void ClickCoinButton()
        {
            uiContoller.ShopStarsPopup.SetClickSource("main menu - right");
            uiContoller.AnimShowShopStarsPopup();
            GameAnalytics.Instance.TrackMainScreenClicks("coin_store");
        }

		public void ClickStartedPackButton()
		{
			gameManager.SetGameState(new StateEntity(State.StartedPack));
		}

		/// <summary>
		/// Owning no-ads disables the button and gives its label the disabled colour. Not owning it
		/// enables the button with the active colour.
		/// </summary>
		void ResourceManager_OnChangeIsNoAds(bool value)
        {
            isNoAdsButton.interactable = !value;
            isNoAdsText.color = value ? disableColorIsNoAds : activeColorIsNoAds;
        }

		/// <summary>
		/// Slides the banner out only if it is visible, without killing other tweens. The next
		/// OnEnable decides again from the pack's flags.
		/// </summary>
		private void StartedPack_OnFinished()
		{
			if (startedPackRectTransform.gameObject.activeSelf)
			{
				startedPackRectTransform.DOAnchorPosX(-216, 0.5f).OnComplete(() =>
				{
					startedPackRectTransform.gameObject.SetActive(false);
				});
			}
		}

		/// <summary>
		/// Reads through the cached rm, so it depends on Awake having run. It is subscribed in
		/// OnEnable to the pack's time updates.
		/// </summary>
		private void StartedPack_OnUpdateTime()
		{
			startedPackTimer.SetText(rm.StarterPack.ShortPrintTime);
		}
	}
}
