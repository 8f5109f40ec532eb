/*
 * One entry in the game-mode list. Each time it is enabled it shows this mode's best cell value as
 * a fresh grid item made with the default skin, or hides the panel when that value is 0 or below.
 * Select hands the cell to UIGameModes.
 */
using Assets.Scripts.Synonia;
using Assets.Scripts.Synonia.Data;
using UnityEngine;

namespace PririRix.TwoForTwo
{
    public class UIGameModeCell : MonoBehaviour
    {
        [SerializeField] private GameSkins gameSkins;
        [SerializeField] private UIGameModes uiGameModes;
        [SerializeField] private GameObject bestCellPanel;
        [SerializeField] private Transform rootNumber;
        [SerializeField] private GameMode mode;
        [SerializeField] private bool isComingSoon;

        private UIGridItem bestNumItem;
        private ResourceManager rm;

        public GameMode Mode { get { return mode; } }

        private void Awake()
        {
            rm = ResourceManager.Instance;
        }

        private void OnEnable()
        {
            // Cells marked coming soon skip the best-value display entirely.
            if (!isComingSoon)
            {
                // The item from a previous opening is destroyed first, so reopening doesn't pile
                // up copies under rootNumber.
                if (bestNumItem != null)
                {
                    Destroy(bestNumItem.gameObject);
                }
                // Best values are looked up with the mode's enum name as the key.
                if (rm.BestCellNums[mode.ToString()] > 0)
                {
                    bestCellPanel.SetActive(true);
                    Skin skin = rm.Skins.DefaultSkin;
                    bestNumItem = Instantiate(skin.UIItemPrefab);
                    bestNumItem.transform.SetParent(rootNumber, false);
                    bestNumItem.UpdateValues(skin, rm.BestCellNums[mode.ToString()]);
                }
                else
                {
                    bestCellPanel.SetActive(false);
                }
            }
        }

        public void Select()
        {
            uiGameModes.SelectGameMode(this);
        }
    }
}
