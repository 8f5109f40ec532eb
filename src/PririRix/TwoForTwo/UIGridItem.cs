/*
 * Renders one grid tile: UpdateValues stores the skin and the number, writes the formatted number,
 * and then recolors the tile from the skin's template for that number.
 */
using Assets.Scripts.Synonia;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PririRix.TwoForTwo
{
	public class UIGridItem : MonoBehaviour
	{
		#region Variables
		public RectTransform RectTr => rectTr;

		public int Number { get { return number; } }

		[SerializeField] private GameObject container;
		[SerializeField] private Image[] graphics;
		[SerializeField] private TextMeshProUGUI numberText;
		[SerializeField] private RectTransform rectTr;

		private int number;
		private Skin skin;
		#endregion

		#region Public Methods
		public void UpdateValues(Skin skin, int number)
		{
			this.skin = skin;
			this.number = number;

			numberText.text = Helpers.FormatGameNumber(number);

			UpdateCurrentColor();
		}
		#endregion

		#region Private Methods
		private void UpdateCurrentColor()
		{
			var template = skin.GetTemplateItem(number);

			numberText.color = template.TextColor;
			// A sprite template replaces each graphic's sprite and resets its tint to opaque white
			// so the sprite shows unaltered; otherwise only the tints change. Whichever array is
			// used needs at least as many entries as graphics.
			if (template.GraphicSprites != null && template.GraphicSprites.Length > 0)
			{
				for (int i = 0; i < graphics.Length; i++)
				{
					graphics[i].sprite = template.GraphicSprites[i];
					graphics[i].color = new Color(1f, 1f, 1f, 1f);
				}
			}
			else
			{
				for (int i = 0; i < graphics.Length; i++)
				{
					graphics[i].color = template.GraphicColors[i].Color;
				}
			}
		}
		#endregion
	}   
}
