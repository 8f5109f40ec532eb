/*
 * Drives the skin shop window. It builds one cell per skin, lets the player equip skins they own,
 * and starts store purchases for skins 3 to 8 or for all of them at once. Cells are created once
 * in Init. They are refreshed through UpdateButtons whenever ownership or the current skin may
 * have changed: on enable, on selection and on each completed purchase. OnBuySkin and
 * ClickUnlockAllSkins only start a purchase; Purchase_OnPurchaseCompleted, subscribed from
 * OnEnable to OnDisable, maps the returned product id back to a skin, equips it and logs
 * analytics. On close, the skin recorded at open is compared with the current one to decide
 * whether the skin mission is checked.
 */
using System.Collections;
using UnityEngine.Purchasing;
using UnityEngine;
using System.Collections.Generic;

namespace PririRix.TwoForTwo
{
    public class UISkins : UIWindow
    {
        /// <summary>
        /// Reported on each selection of an owned skin and on each completed skin or unlock-all
        /// purchase.
        /// </summary>
        private const string SkinsWardrobeAchievementId = "YOUR_SKINS_WARDROBE_ACHIEVEMENT_ID";

        [SerializeField] private Assets.Scripts.Synonia.GameManager gameManager;
        [SerializeField] private UIController uiController;
        [SerializeField] private Assets.Scripts.Synonia.Purchaser purchaser;
        [SerializeField] private Assets.Scripts.Synonia.Data.SoundManager soundManager;
        [SerializeField] private UISkinCell cellTemplate;
        [SerializeField] private Transform content;
        /// <summary>
        /// The unlock-all offer. It is hidden once IsBuyAllSkins reports every skin owned, and
        /// rechecked on enable and after each purchase.
        /// </summary>
        [SerializeField] private GameObject unlockAllSkins;

        /// <summary>
        /// Null until Init runs. This lets Init build the cells only once, and lets OnEnable skip
        /// the refresh on the first enable, which Unity calls before Start.
        /// </summary>
        private List<UISkinCell> cells;
        /// <summary>
        /// The skin equipped when the window opened. OnDisable compares against it so the mission
        /// check runs only when the player leaves with a different skin.
        /// </summary>
        private int prevSkinId;
        private ResourceManager rm;

        private void Awake()
        {
            // Cached in Awake because OnEnable, which runs before Start, already reads it.
            rm = ResourceManager.Instance;
        }

        private void Start()
        {
            Init();
        }

        private void OnEnable()
        {
            // On the first enable Init has not run yet, so cells is null and there is nothing to
            // refresh.
            if (cells != null)
                foreach (UISkinCell cell in cells)
                    cell.UpdateButtons();

            unlockAllSkins.SetActive(!rm.Skins.IsBuyAllSkins());

            // Paired with the removal in OnDisable, so completed purchases reach this window only
            // while it is enabled.
            purchaser.OnPurchaseCompleted += Purchase_OnPurchaseCompleted;

            prevSkinId = ResourceManager.Instance.Skins.CurrentSkinId;
        }

        private void OnDisable()
        {
            // Both null checks cover teardown, when the purchaser or the ResourceManager may
            // already be destroyed.
            if (purchaser != null)
            {
                purchaser.OnPurchaseCompleted -= Purchase_OnPurchaseCompleted;
            }

            if (!ResourceManager.IsNull)
            {
                // Refresh runs on every close, whether or not the skin changed.
                gameManager.Refresh();
                if (prevSkinId != rm.Skins.CurrentSkinId)
                {
                    // Example: the window opens with skin 3 and closes with skin 5, so the skin
                    // mission is verified for 5; closing with 3 still equipped skips this.
                    rm.Mission.VerificationFinishOfMission(MissionTypeVerification.Skin, rm.Skins.CurrentSkinId, null);
                }
            }
        }

        private void Init()
        {
            // Building only once keeps repeated Init calls from duplicating cells. Cell order
            // follows GetSkinByIndex from 0 to Count - 1.
            if (cells == null)
            {
                cells = new List<UISkinCell>();

                for (int i = 0; i < rm.Skins.Count; i++)
                {
                    GameObject cellObject = Instantiate(cellTemplate.gameObject);
                    UISkinCell cell = cellObject.GetComponent<UISkinCell>();
                    cell.Set(this, rm.Skins.GetSkinByIndex(i));
                    // Passing false keeps the template's local position, scale and size, so the
                    // content's layout places the cell instead of its world position being kept.
                    cellObject.transform.SetParent(content, false);
                    cells.Add(cell);
                }
            }

            // Runs on every Init, even when the cells already exist.
            StartCoroutine(RebuildContentLayoutInNextFrame());
        }

        IEnumerator RebuildContentLayoutInNextFrame()
        {
            // Waiting until the end of the frame lets the newly parented cells take their sizes
            // before the content RectTransform is marked for rebuild.
            yield return new WaitForEndOfFrame();
            UnityEngine.UI.LayoutRebuilder.MarkLayoutForRebuild(content.GetComponent<RectTransform>());
        }

        public void OnBuySkin(int id)
        {
            // Checks only whether any network is reachable. When offline, no purchase starts and a
            // one-button message is shown whose confirm and close actions both hide it.
            bool IsConnection = Application.internetReachability != NetworkReachability.NotReachable;
            if (!IsConnection)
            {
                uiController.MessagePopupWindow.SetValues(UIMessagePopup.MessageType.OneBtn, Lang.LangManager.Instance.Get("NoInternetConnection"),
                    () => { uiController.AnimHideMessagePopup(); },
                    () => { uiController.AnimHideMessagePopup(); });
                uiController.AnimShowMessagePopup();
                soundManager.PlaySound("UIClick");
                return;
            }

            string source = string.Empty;
            // When click_source is present in the current game state's data, it is passed to the
            // purchaser and analytics; otherwise an empty string is sent.
            var data = gameManager.GetGameState().data;
            if (data != null && data.ContainsKey("click_source"))
            {
                source = data["click_source"];
            }

            string shopCategory = "skins";

            // Only ids 3 to 8 are sold here, each with its own purchaser call and store product
            // id; any other id just gets the click sound. Each case sets the shop source before
            // the purchase starts.
            switch (id)
            {
                case 3:
                    {
                        purchaser.SetShopSource(source);
                        purchaser.BuyTalkingBubblesSkin();
                        string itemId = "com.norsano.twodots.talkbubble";

                        // Logs the click, not the sale. The sale is handled in
                        // Purchase_OnPurchaseCompleted once the store reports it.
                        DeltaDNAAnalytics.Instance.TrackShopClicked(
                            ResourceManager.Instance,
                            shopCategory,
                            source, itemId,
                            purchaser.GetMetadataByProductId(itemId));
                        break;
                    }
                case 4:
                    {
                        purchaser.SetShopSource(source);
                        purchaser.BuyLoneCabinSkin();
                        string itemId = "com.norsano.twodots.lonecabin";

                        DeltaDNAAnalytics.Instance.TrackShopClicked(
                            ResourceManager.Instance,
                            shopCategory,
                            source, itemId,
                            purchaser.GetMetadataByProductId(itemId));
                        break;
                    }
                case 5:
                    {
                        purchaser.SetShopSource(source);
                        purchaser.BuyMountainSkin();
                        string itemId = "com.norsano.twodots.mountain";

                        DeltaDNAAnalytics.Instance.TrackShopClicked(
                            ResourceManager.Instance,
                            shopCategory,
                            source, itemId,
                            purchaser.GetMetadataByProductId(itemId));
                        break;
                    }
                case 6:
                    {
                        purchaser.SetShopSource(source);
                        purchaser.BuyRomanticSkin();
                        string itemId = "com.norsano.twodots.romantic";

                        DeltaDNAAnalytics.Instance.TrackShopClicked(
                            ResourceManager.Instance,
                            shopCategory,
                            source, itemId,
                            purchaser.GetMetadataByProductId(itemId));
                        break;
                    }
                case 7:
                    {
                        purchaser.SetShopSource(source);
                        purchaser.BuySkyWithoutMenSkin();
                        string itemId = "com.norsano.twodots.skywithoutmen";

                        DeltaDNAAnalytics.Instance.TrackShopClicked(
                            ResourceManager.Instance,
                            shopCategory,
                            source, itemId,
                            purchaser.GetMetadataByProductId(itemId));
                        break;
                    }
                case 8:
                    {
                        purchaser.SetShopSource(source);
                        purchaser.BuyWinterSkin();
                        string itemId = "com.norsano.twodots.winter";

                        DeltaDNAAnalytics.Instance.TrackShopClicked(
                            ResourceManager.Instance,
                            shopCategory,
                            source, itemId,
                            purchaser.GetMetadataByProductId(itemId));
                        break;
                    }
            }

            soundManager.PlaySound("UIClick");
        }

        public void OnAlreadySelectedSkin(int id)
        {
            // Plays the negative sound only; no state changes.
            soundManager.PlaySound("UINegativeClick");
        }

        public void OnSelectSkin(int id)
        {
            // For an unowned id, only the cell refresh and the click sound below happen.
            if (rm.Skins.IsBuySkin(id))
            {
                rm.Skins.CurrentSkinId = id;
                GameServicesIntegration.Instance.ReportAchievement(SkinsWardrobeAchievementId);

                GameAnalytics.Instance.TrackUseSkin(rm.Skins.GetSkinById(id).Name);
            }

            // Every cell is refreshed, not only the one clicked.
            foreach (UISkinCell cell in cells)
                cell.UpdateButtons();

            soundManager.PlaySound("UIClick");
        }

        private void Purchase_OnPurchaseCompleted(string productId)
        {
            // The unlock-all product grants skins 3 to 8 without changing the equipped skin; only
            // single-skin purchases below equip what was bought.
            if (productId.Equals("com.norsano.twodots.unlockallskins"))
            {
                foreach (UISkinCell cell in cells)
                {
                    cell.UpdateButtons();
                }

                // One unlock event is logged for each of skins 3 to 8, including skins owned
                // before this purchase.
                GameAnalytics.Instance.TrackUnlockSkin(rm.Skins.GetSkinById(3).Name);
                GameAnalytics.Instance.TrackUnlockSkin(rm.Skins.GetSkinById(4).Name);
                GameAnalytics.Instance.TrackUnlockSkin(rm.Skins.GetSkinById(5).Name);
                GameAnalytics.Instance.TrackUnlockSkin(rm.Skins.GetSkinById(6).Name);
                GameAnalytics.Instance.TrackUnlockSkin(rm.Skins.GetSkinById(7).Name);
                GameAnalytics.Instance.TrackUnlockSkin(rm.Skins.GetSkinById(8).Name);

                GameServicesIntegration.Instance.ReportAchievement(SkinsWardrobeAchievementId);

                unlockAllSkins.SetActive(!rm.Skins.IsBuyAllSkins());
            }
            else
            {
                // Maps a store product id back to its skin id. Zero marks a product that is not a
                // single skin, so nothing is equipped or logged for it.
                int skinId = 0;

                switch (productId)
                {
                    case "com.norsano.twodots.talkbubble":
                        skinId = 3;
                        break;
                    case "com.norsano.twodots.lonecabin":
                        skinId = 4;
                        break;
                    case "com.norsano.twodots.mountain":
                        skinId = 5;
                        break;
                    case "com.norsano.twodots.romantic":
                        skinId = 6;
                        break;
                    case "com.norsano.twodots.skywithoutmen":
                        skinId = 7;
                        break;
                    case "com.norsano.twodots.winter":
                        skinId = 8;
                        break;
                    default:
                        skinId = 0;
                        break;
                }

                if (skinId != 0)
                {
                    // A bought skin is equipped at once. Example: completing the mountain product
                    // sets CurrentSkinId to 5, refreshes the cells, and logs both an unlock and a
                    // use of skin 5.
                    rm.Skins.CurrentSkinId = skinId;

                    GameServicesIntegration.Instance
                        .ReportAchievement(SkinsWardrobeAchievementId);

                    foreach (UISkinCell cell in cells)
                    {
                        cell.UpdateButtons();
                    }

                    GameAnalytics.Instance.TrackUnlockSkin(rm.Skins.GetSkinById(skinId).Name);
                    GameAnalytics.Instance.TrackUseSkin(rm.Skins.GetSkinById(skinId).Name);
                }

                // Runs for any product id, so the unlock-all offer hides as soon as the last
                // missing skin is bought on its own.
                unlockAllSkins.SetActive(!rm.Skins.IsBuyAllSkins());
            }
        }

        public void ClickUnlockAllSkins()
        {
            // Same offline handling as OnBuySkin.
            bool IsConnection = Application.internetReachability != NetworkReachability.NotReachable;
            if (!IsConnection)
            {
                uiController.MessagePopupWindow.SetValues(UIMessagePopup.MessageType.OneBtn, Lang.LangManager.Instance.Get("NoInternetConnection"),
                    () => { uiController.AnimHideMessagePopup(); },
                    () => { uiController.AnimHideMessagePopup(); });
                uiController.AnimShowMessagePopup();
                soundManager.PlaySound("UIClick");
                return;
            }

            string source = string.Empty;
            var data = gameManager.GetGameState().data;
            if (data != null && data.ContainsKey("click_source"))
            {
                source = data["click_source"];
            }

            string shopCategory = "skins";
            string itemId = "com.norsano.twodots.unlockallskins";

            purchaser.SetShopSource(source);
            // Only starts the purchase. The result arrives through Purchase_OnPurchaseCompleted,
            // which also updates the cells and the offer.
            purchaser.BuyUnlockAllSkins();
            DeltaDNAAnalytics.Instance.TrackShopClicked(
                ResourceManager.Instance,
                shopCategory,
                source, itemId,
                purchaser.GetMetadataByProductId(itemId));

            soundManager.PlaySound("UIClick");
        }

        /// <summary>
        /// Builds a display price for a cell: the store currency's symbol from CurrencyHelper
        /// followed by the localized price, when metadata exists for ids 3 to 8.
        /// </summary>
        public string GetPriceById(int id)
        {
            ProductMetadata metadata = null;

            switch (id)
            {
                case 3:
                    metadata = purchaser.GetMetadataByProductId("com.norsano.twodots.talkbubble");
                    break;
                case 4:
                    metadata = purchaser.GetMetadataByProductId("com.norsano.twodots.lonecabin");
                    break;
                case 5:
                    metadata = purchaser.GetMetadataByProductId("com.norsano.twodots.mountain");
                    break;
                case 6:
                    metadata = purchaser.GetMetadataByProductId("com.norsano.twodots.romantic");
                    break;
                case 7:
                    metadata = purchaser.GetMetadataByProductId("com.norsano.twodots.skywithoutmen");
                    break;
                case 8:
                    metadata = purchaser.GetMetadataByProductId("com.norsano.twodots.winter");
                    break;
                default:
                    break;
            }

            if (metadata != null)
                return CurrencyHelper.GetCurrencySymbol(metadata.isoCurrencyCode) + metadata.localizedPrice;

            // Fallback text for any other id, or when the purchaser returns no metadata.
            return "$ 0.99";
        }
    }
}
