/*
 * Drives the pause menu: buttons to buy ad removal, return home, open settings or open the skin
 * shop, each reported to analytics. Navigation goes through GameManager.SetGameState with a
 * StateEntity, sometimes carrying extra string data. The remove-ads button's enabled state and
 * price-text alpha follow ResourceManager's IsNoAds flag through an event subscribed only while
 * the menu is enabled.
 */
using Assets.Scripts.Synonia;
using Assets.Scripts.Synonia.Data;
using PririRix.Lang;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PririRix.TwoForTwo
{
    public class UIPause : UIPopup
    {
        [SerializeField]
        private Image stikerNewSkins;
        [SerializeField]
        private UIController uiController;
        [SerializeField]
        private GameManager game;
        [SerializeField]
        private SoundManager soundManager;
        [SerializeField]
        private Purchaser purchaser;
        [SerializeField]
        private Button isNoAdsButton;
        [SerializeField]
        private Text isNoAdsPriceText;

        private void OnEnable()
        {
            ResourceManager.Instance.OnChangeIsNoAds += ResourceManager_OnChangeIsNoAds;
            // The new-skins sticker shows while any of skins 11 to 16 has not yet been used.
            stikerNewSkins.gameObject.SetActive(!ResourceManager.Instance.Skins.IsAlreadyUsedSkin(11) ||
                                                !ResourceManager.Instance.Skins.IsAlreadyUsedSkin(12) ||
                                                !ResourceManager.Instance.Skins.IsAlreadyUsedSkin(13) ||
                                                !ResourceManager.Instance.Skins.IsAlreadyUsedSkin(14) ||
                                                !ResourceManager.Instance.Skins.IsAlreadyUsedSkin(15) ||
                                                !ResourceManager.Instance.Skins.IsAlreadyUsedSkin(16));
            // Calling the handler with the current flag sets the button right away instead of
            // waiting for the next change event.
            ResourceManager_OnChangeIsNoAds(ResourceManager.Instance.IsNoAds);
        }

        private void OnDisable()
        {
            if (!ResourceManager.IsNull)
            {
                ResourceManager.Instance.OnChangeIsNoAds -= ResourceManager_OnChangeIsNoAds;
            }
        }

        public void BuyRemoveAds()
        {
            // When ads are already removed the click only plays the negative sound.
            if (ResourceManager.Instance.IsNoAds)
            {
                soundManager.PlaySound("UINegativeClick");
            }
            else
            {
                soundManager.PlaySound("UIClick");

                // Offline, the click shows a one-button message and returns before the pause-menu
                // click is tracked.
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    uiController.MessagePopupWindow.SetValues(UIMessagePopup.MessageType.OneBtn, LangManager.Instance.Get("NoInternetConnection"), () =>
                    {
                        uiController.AnimHideMessagePopup();
                    }, () =>
                    {
                        uiController.AnimHideMessagePopup();
                    });

                    uiController.AnimShowMessagePopup();
                    return;
                }
                else
                {
                    // The shop source is set before the purchase starts, and the shop-click event
                    // carries the product's metadata from the purchaser.
                    purchaser.SetShopSource("pause");
                    purchaser.BuyRemoveAds();
                    DeltaDNAAnalytics.Instance.TrackShopClicked(ResourceManager.Instance, "pause", "pause", "com.norsano.twodots.noads", purchaser.GetMetadataByProductId("com.norsano.twodots.noads"));
                }

                GameAnalytics.Instance.TrackPauseMenuClicks("no_ads");
            }
        }

        public void ClickHomeButton()
        {
            // The state change runs in the interstitial's callback, so navigation waits for the
            // ad, while the main_screen click is tracked at once.
            PublishingService.Instance.ShowSceneTransitionInterstitial(delegate
            {
                if(ResourceManager.Instance.CurrentGameMode == GameMode.challenges)
                {
                    game.SetGameState(new StateEntity(State.Challenges));
                }
                else
                {
                    // Leaving a normal game passes gameSavedMessage=true to the menu state;
                    // challenge mode goes to the challenges screen without it.
                    Dictionary<string, string> additionalData = new Dictionary<string, string>() { { "gameSavedMessage", "true" } };
                    game.SetGameState(new StateEntity(State.Menu, additionalData));
                }

                GameAnalytics.Instance.TrackInterstitial();
            });

            GameAnalytics.Instance.TrackPauseMenuClicks("main_screen");
        }

        public void ClickSettingsButton()
        {
            game.SetGameState(new StateEntity(State.Settings));
            GameAnalytics.Instance.TrackIAPShop();
            GameAnalytics.Instance.TrackPauseMenuClicks("settings");
        }

        public void ClickSkinStoreButton()
        {
            Dictionary<string, string> additionalData = new Dictionary<string, string>() { { "click_source", "pause" } };
            game.SetGameState(new StateEntity(State.SkinsShop, additionalData));
            GameAnalytics.Instance.TrackIAPShop();
            GameAnalytics.Instance.TrackPauseMenuClicks("skin_store");
        }

        /// <summary>
        /// True disables the button and fades the price text to alpha 128, false restores alpha
        /// 255; the text takes its RGB from the button image color, not its own.
        /// </summary>
        private void ResourceManager_OnChangeIsNoAds(bool value)
        {
            isNoAdsButton.interactable = !value;
            Color32 c = isNoAdsButton.image.color;
            c.a = value ? (byte)128 : (byte)255;
            isNoAdsPriceText.color = c;
        }
    }
}
