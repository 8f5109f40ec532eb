using PririRix.TwoForTwo;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Synonia.Grid
{
    /// <summary>
    /// The bubble that follows the end of the chain and shows the number the chain would merge
    /// into.
    /// </summary>
    public class GridItemHelper : MonoBehaviour
    {
        [SerializeField] private TextMeshPro numberText;

        /// <summary>
        /// 0 hides the preview, which GridInput sends while the chain has fewer than two tiles.
        /// </summary>
        public void SetNextItem(int number)
        {
            numberText.gameObject.SetActive(number > 0);
            numberText.text = number > 0 ? Helpers.FormatGameNumber(number) : string.Empty;
        }
    }
}
