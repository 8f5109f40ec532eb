/*
 * Describes the selectable skins and keeps track of which ones the player owns and has chosen.
 * Each Skin is serialized data for one look: the background, the interface colors, the board and
 * interface tile prefabs, and TemplateItem styles chosen by tile number. Skins is a
 * ScriptableObject asset that holds the skin array; a lookup by id or index falls back to the
 * first entry when nothing matches. Ownership, the current skin and the used flags are kept in
 * PlayerPrefs, under a prefix plus the skin id, apart from the asset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Synonia.Grid;
using UnityEngine.UI;

namespace PririRix.TwoForTwo
{
    [Serializable]
    public class Skin
    {
        [SerializeField] private int id;
        [SerializeField] private string name;
        [SerializeField] private int sort;
        [SerializeField] private Sprite backgroundSprite;
        [SerializeField] private Color backgroundColor;
        [SerializeField] private Vector3 backgroundScale;
        [SerializeField] private Vector3 backgroundOffset;
        [SerializeField] private Color uiColor;
        [SerializeField] private Color uiShopTitleColor;
        [SerializeField] private Color uiGameplayUndoColor;
        [SerializeField] private GridItem itemPrefab;
        [SerializeField] private UIGridItem uiItemPrefab;
        /// <summary>
        /// Styles indexed by the base-2 exponent of a tile number minus one; GetTemplateItem wraps
        /// larger exponents around this array.
        /// </summary>
        [SerializeField] private TemplateItem[] templateItems;

        public Skin(int id, string name, int sort, Sprite backgroundSprite, Color backgroundColor, Vector3 backgroundScale, Vector3 backgroundOffset, Color uiColor, Color uiShopTitleColor, Color uiGameplayUndoColor, GridItem itemPrefab, UIGridItem uiItemPrefab, TemplateItem[] templateItems)
        {
            this.id = id;
            this.name = name;
            this.sort = sort;
            this.backgroundSprite = backgroundSprite;
            this.backgroundColor = backgroundColor;
            this.backgroundScale = backgroundScale;
            this.backgroundOffset = backgroundOffset;
            this.uiColor = uiColor;
            this.uiShopTitleColor = uiShopTitleColor;
            this.uiGameplayUndoColor = uiGameplayUndoColor;
            this.itemPrefab = itemPrefab;
            this.uiItemPrefab = uiItemPrefab;
            this.templateItems = templateItems;
        }

        public int Id { get { return id; } }
        public string Name { get { return name; } }
        public int Sort { get { return sort; } }
        public Sprite BackgroundSprite { get { return backgroundSprite; } }
        public Color BackgroundColor { get { return backgroundColor; } }
        public Vector3 BackgroundScale { get { return backgroundScale; } }
        public Vector3 BackgroundOffset { get { return backgroundOffset; } }
        public Color UIColor { get { return uiColor; } }
        /// <summary>
        /// Serialized as Color but exposed as Color32, so each channel is converted to a 0–255 byte
        /// when read.
        /// </summary>
        public Color32 UIShopTitleColor { get { return uiShopTitleColor; } }
        public Color32 UIGameplayUndoColor { get { return uiGameplayUndoColor; } }
        public GridItem ItemPrefab { get { return itemPrefab; } }
        public UIGridItem UIItemPrefab { get { return uiItemPrefab; } }
        public TemplateItem[] TemplateItems { get { return templateItems; } }

        /// <summary>
        /// Picks the style for a tile number by its power of two: 2 gives index 0, 4 gives 1, 8
        /// gives 2.
        /// </summary>
        public TemplateItem GetTemplateItem(int number)
        {
            // Convert.ToInt32 rounds the logarithm to the nearest whole number, so 6 (log 2.58)
            // rounds to 3 and shares the style of 8.
            int tiIndex = Convert.ToInt32(Mathf.Log(number, 2)) - 1;
            if (tiIndex < templateItems.Length)
            {
                return templateItems[tiIndex];
            }
            else
            {
                // Same as tiIndex modulo the array length; with 11 templates, 4096 gives exponent
                // 12, index 11, and wraps to 0, reusing the first style.
                tiIndex = tiIndex - tiIndex / templateItems.Length * templateItems.Length;
                return templateItems[tiIndex];
            }
        }
    }

    [CreateAssetMenu(fileName = "Skins", menuName = "Skins/NewList", order = 1)]
    public class Skins : ScriptableObject
    {
        [SerializeField]
        private Skin[] data;

        [SerializeField]
        public string objectName = "Container of game skins";

        // Skins 3 to 8 are sold in the store; every other skin is owned from the start.
        private const int FirstStoreSkinId = 3;
        private const int LastStoreSkinId = 8;
        /// <summary>
        /// The bought and used prefixes get the skin id appended, as in SKIN_BOUGHT_5.
        /// </summary>
        private const string KeyCurrentSkinId = "SKIN_CURRENT_ID";
        private const string KeyBoughtSkin = "SKIN_BOUGHT_";
        private const string KeyUsedSkin = "SKIN_USED_";

        public int Count { get { return data.Length; } }

        /// <summary>
        /// The look of the interface tiles, whatever skin the board uses.
        /// </summary>
        public Skin DefaultSkin { get { return GetSkinById(0); } }

        /// <summary>
        /// Resolves the saved id through GetSkinById, so an id that is not in the data gives the
        /// first skin in the array.
        /// </summary>
        public Skin CurrentSkin { get { return GetSkinById(CurrentSkinId); } }

        /// <summary>
        /// Saved at once; choosing a skin also marks it as used, which hides its "new" sticker.
        /// </summary>
        public int CurrentSkinId
        {
            get { return PlayerPrefs.GetInt(KeyCurrentSkinId, 0); }
            set
            {
                PlayerPrefs.SetInt(KeyCurrentSkinId, value);
                PlayerPrefs.SetInt(KeyUsedSkin + value, 1);
            }
        }

        public bool IsBuySkin(int id)
        {
            // Ids outside the store range count as owned with no saved flag; for 3 to 8 the flag
            // must equal 1, for example under key SKIN_BOUGHT_5.
            return id < FirstStoreSkinId || id > LastStoreSkinId || PlayerPrefs.GetInt(KeyBoughtSkin + id, 0) == 1;
        }

        public bool IsAlreadyUsedSkin(int id)
        {
            return PlayerPrefs.GetInt(KeyUsedSkin + id, 0) == 1;
        }

        public bool IsBuyAllSkins()
        {
            // Walks the store id range itself, not the data array, so a store id with no matching
            // skin must still be bought.
            for (int id = FirstStoreSkinId; id <= LastStoreSkinId; id++)
            {
                if (!IsBuySkin(id))
                {
                    return false;
                }
            }
            return true;
        }

        public void BuySkin(int id)
        {
            PlayerPrefs.SetInt(KeyBoughtSkin + id, 1);
        }

        /// <summary>
        /// Buys one skin of the data that is not owned yet, picked at random; false when every skin
        /// is owned.
        /// </summary>
        public bool BuyRandomSkin()
        {
            List<int> notOwned = new List<int>();
            // Only skins with ids 3 to 8 can be unowned, because IsBuySkin treats every other id
            // as owned.
            foreach (Skin skin in data)
            {
                if (!IsBuySkin(skin.Id))
                {
                    notOwned.Add(skin.Id);
                }
            }
            if (notOwned.Count == 0)
            {
                return false;
            }
            // The int overload of Random.Range excludes its upper bound, so the index stays
            // between 0 and Count - 1.
            BuySkin(notOwned[UnityEngine.Random.Range(0, notOwned.Count)]);
            return true;
        }

        public void BuyAllSkins()
        {
            // Sets the flag for every store id, even for ids that are not in the data.
            for (int id = FirstStoreSkinId; id <= LastStoreSkinId; id++)
            {
                BuySkin(id);
            }
        }

        public Skin GetSkinById(int id)
        {
            // Starts at 0 so that an unmatched id falls back to the first skin; if ids repeat, the
            // first match wins.
            int index = 0;
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i].Id == id)
                {
                    index = i;
                    break;
                }
            }
            return data[index];
        }

        public Skin GetSkinByIndex(int i)
        {
            // An index at or past the end is logged as an error and answered with the first skin.
            if (i < data.Length)
            {
                return data[i];
            }
            else
            {
                Debug.LogError("Given skin does not exist");
                return data[0];
            }
        }
    }
}
