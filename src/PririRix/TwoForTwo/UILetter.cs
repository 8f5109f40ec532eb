/*
 * Shows one letter tile whose background reflects an active or inactive state. Set and SetActive
 * record isActive, and AnimUpdateColor compares that stored value with the requested state, so
 * SetActive saves the new value only after it has chosen the path.
 */
using DG.Tweening;
using PririRix.Lang;
using UnityEngine;
using UnityEngine.UI;

namespace PririRix.TwoForTwo
{
	public class UILetter : MonoBehaviour
	{
		#region Variables
		[SerializeField] private Text letter;
		[SerializeField] private Image bg;

		private bool isActive = false;
		private Sequence colorSq;
		private readonly Color32 activeColor = new Color32(230, 79, 98, 255);
		private readonly Color32 deactiveColor = new Color32(167, 167, 167, 255);
		#endregion

		#region Public Methods
		public void Set(char letter, bool isActive)
		{
			this.letter.text = letter.ToString();
			this.isActive = isActive;
			UpdateColor(isActive);
		}

		public void SetActive(bool isActive, bool isAnimUpdateColor = false)
		{
			if (isAnimUpdateColor)
			{
				AnimUpdateColor(isActive);
			}
			else
			{
				UpdateColor(isActive);
			}

			this.isActive = isActive;
		}
		#endregion

		#region Private Methods
		private void AnimUpdateColor(bool isActive)
		{
			if (isActive)
			{
				if (this.isActive != isActive)
				{
					// Animates only a real change from off to on: after 0.8s the background fades
					// to the active color over 0.5s, while the tile scales up to 1.05 and back to
					// 1 starting at 1.15s, so it all ends at 1.3s.
					colorSq = DOTween.Sequence();
					colorSq.Insert(0.8f, bg.DOColor(activeColor, 0.5f));
					colorSq.Insert(0.8f, transform.DOScale(1.05f, 0.25f));
					colorSq.Insert(1.15f, transform.DOScale(1f, 0.25f));
				}
				else
				{
					bg.color = activeColor;
				}
			}
			else
			{
				// Deactivation is applied instantly even on the animated path, after a pending
				// activation is run to its end.
				colorSq.Kill(true);
				bg.color = deactiveColor;
			}
		}

		private void UpdateColor(bool isActive)
		{
			// Completes any pending color sequence first so its final color cannot overwrite the
			// color set here.
			colorSq.Kill(true);
			if (isActive)
			{
				bg.color = activeColor;
			}
			else
			{
				bg.color = deactiveColor;
			}
		}
		#endregion
	}
}
