/*
 * Wraps a StoreController built from a fixed list of product ids. Each public Buy method starts a
 * purchase for one id, and on success the controller calls Grant, which applies the reward to
 * ResourceManager, reports the transaction to DeltaDNAAnalytics with the last source given to
 * SetShopSource, and then raises OnPurchaseCompleted. Since shopSource is read at grant time and
 * never cleared, SetShopSource must be called before each purchase or the previous source is
 * reported. RestorePurchases relays the controller's result to OnRestorePurchasesComplete.
 */
using PririRix.TwoForTwo;
using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Assets.Scripts.Synonia
{
    /// <summary>
    /// Sells the game's products through the store. A paid product is granted here, reported to
    /// analytics with the shop source set just before the buy call, and then announced.
    /// </summary>
    public class Purchaser : MonoBehaviour
    {
        private const string SmallCoinsPack = "com.norsano.twodots.small";
        private const string BigCoinsPack = "com.norsano.twodots.big";
        private const string LargeCoinsPack = "com.norsano.twodots.large";
        private const string HugeCoinsPack = "com.norsano.twodots.giantcoins";
        private const string RemoveAds = "com.norsano.twodots.noads";
        private const string StarterPack = "com.norsano.twodots.starterpack";
        private const string UnlockAllSkins = "com.norsano.twodots.unlockallskins";
        private const string TalkingBubblesSkin = "com.norsano.twodots.talkbubble";
        private const string LoneCabinSkin = "com.norsano.twodots.lonecabin";
        private const string MountainSkin = "com.norsano.twodots.mountain";
        private const string RomanticSkin = "com.norsano.twodots.romantic";
        private const string SkyWithoutMenSkin = "com.norsano.twodots.skywithoutmen";
        private const string WinterSkin = "com.norsano.twodots.winter";

        /// <summary>
        /// Both controller constructions use this list; a new product needs its constant here, a
        /// Buy method and a case in Grant.
        /// </summary>
        private static readonly string[] productIds =
        {
            SmallCoinsPack, BigCoinsPack, LargeCoinsPack, HugeCoinsPack, RemoveAds, StarterPack, UnlockAllSkins,
            TalkingBubblesSkin, LoneCabinSkin, MountainSkin, RomanticSkin, SkyWithoutMenSkin, WinterSkin
        };

        // Made with the component, so price labels enabled before this object still find metadata.
        private StoreController store = new StoreController(productIds);
        /// <summary>
        /// Empty until SetShopSource is first called.
        /// </summary>
        private string shopSource = string.Empty;

        public event Action<string> OnPurchaseCompleted;
        public event Action<bool> OnRestorePurchasesComplete;

        public void ReinitializePurchasing()
        {
            // Replaces the controller, so later buys, restores and metadata lookups all go to the
            // new one.
            store = new StoreController(productIds);
        }

        public void SetShopSource(string source)
        {
            shopSource = source;
        }

        /// <summary>
        /// Null for an id the store does not know.
        /// </summary>
        public ProductMetadata GetMetadataByProductId(string productId)
        {
            Product product = store.WithID(productId);
            return product != null ? product.metadata : null;
        }

        public void BuySmallCoinsPack() { Buy(SmallCoinsPack); }
        public void BuyBigCoinsPack() { Buy(BigCoinsPack); }
        public void BuyLargeCoinsPack() { Buy(LargeCoinsPack); }
        public void BuyHugeCoinsPack() { Buy(HugeCoinsPack); }
        public void BuyRemoveAds() { Buy(RemoveAds); }
        public void BuyStarterPack() { Buy(StarterPack); }
        public void BuyUnlockAllSkins() { Buy(UnlockAllSkins); }
        public void BuyTalkingBubblesSkin() { Buy(TalkingBubblesSkin); }
        public void BuyLoneCabinSkin() { Buy(LoneCabinSkin); }
        public void BuyMountainSkin() { Buy(MountainSkin); }
        public void BuyRomanticSkin() { Buy(RomanticSkin); }
        public void BuySkyWithoutMenSkin() { Buy(SkyWithoutMenSkin); }
        public void BuyWinterSkin() { Buy(WinterSkin); }

        public void RestorePurchases()
        {
            // The lambda reads the event when the result arrives, so listeners added after this
            // call still hear it.
            store.RestoreTransactions(result => OnRestorePurchasesComplete?.Invoke(result));
        }

        private void Buy(string productId)
        {
            // An unpaid purchase grants nothing and raises nothing.
            store.InitiatePurchase(productId, Grant, product => Debug.Log("Purchase failed: " + productId));
        }

        private void Grant(Product product)
        {
            ResourceManager rm = ResourceManager.Instance;
            // The switch matches on the product's definition id, the same constants Buy passes; an
            // id with no case grants nothing but is still reported and announced.
            string productId = product.definition.id;

            // Coin amounts as DeltaDNAAnalytics.TrackRealTransaction reports them; skin ids as UISkins maps them.
            switch (productId)
            {
                // Each Stars assignment saves to PlayerPrefs and raises OnChangeStars, so a grant
                // is stored as soon as it is applied.
                case SmallCoinsPack: rm.Stars += 100; break;
                case BigCoinsPack: rm.Stars += 300; break;
                case HugeCoinsPack: rm.Stars += 1000; break;
                case LargeCoinsPack: rm.Stars += 3000; break;
                // The IsNoAds setter stores the flag and raises OnChangeIsNoAds.
                case RemoveAds: rm.IsNoAds = true; break;
                case StarterPack: rm.StarterPack.Buy(); break;
                case UnlockAllSkins: rm.Skins.BuyAllSkins(); break;
                case TalkingBubblesSkin: rm.Skins.BuySkin(3); break;
                case LoneCabinSkin: rm.Skins.BuySkin(4); break;
                case MountainSkin: rm.Skins.BuySkin(5); break;
                case RomanticSkin: rm.Skins.BuySkin(6); break;
                case SkyWithoutMenSkin: rm.Skins.BuySkin(7); break;
                case WinterSkin: rm.Skins.BuySkin(8); break;
            }

            // Runs after the switch, so the ResourceManager passed in already holds the granted
            // reward.
            DeltaDNAAnalytics.Instance.TrackRealTransaction(rm, product, shopSource);
            // Listeners get the product id, not the Product.
            OnPurchaseCompleted?.Invoke(productId);
        }
    }
}
