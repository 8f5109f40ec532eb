/*
 * Each time the object is enabled, fills its own Text, or failing that its TextMeshProUGUI, with
 * the currency symbol for the product's ISO currency code followed by the localized price from
 * Purchaser.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Synonia;

namespace PririRix.TwoForTwo
{
	public class UIIAPPriceValue : MonoBehaviour
	{
		#region Variables
		[SerializeField] private string productId;
		[SerializeField] private Purchaser purchaser;
		#endregion

		#region Unity Methods
		private void OnEnable()
		{
			var metadata = purchaser.GetMetadataByProductId(productId);

			// Leaves the existing text unchanged when no metadata is found or its price string is
			// empty.
			if (metadata != null && !metadata.localizedPriceString.Equals(string.Empty))
			{
				var text = GetComponent<Text>();
				if (text != null)
				{
					text.text = CurrencyHelper.GetCurrencySymbol(metadata.isoCurrencyCode) + metadata.localizedPrice;
				}
				else
				{
					var textMeshProUGUI = GetComponent<TextMeshProUGUI>();

					if (textMeshProUGUI != null)
					{
						textMeshProUGUI.SetText(CurrencyHelper.GetCurrencySymbol(metadata.isoCurrencyCode) + metadata.localizedPrice);
					}
				}
			}
		}
		#endregion
	}   
}
