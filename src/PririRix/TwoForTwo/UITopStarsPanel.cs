/*
 * Keeps a star counter text in step with `ResourceManager.Stars`, with a short scale pulse on
 * every change. A click opens the star shop unless the game is over.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace PririRix.TwoForTwo
{
	public class UITopStarsPanel : MonoBehaviour
	{
		[SerializeField] private Text starsCountText;

		[SerializeField] private Assets.Scripts.Synonia.GameManager game;
		[SerializeField] private UIController uiController;

		private void OnEnable()
		{
			ResourceManager.Instance.OnChangeStars += ResourceManager_OnChangeStars;
			// Calls the handler with the current value, so the text is correct as soon as the
			// panel is enabled.
			ResourceManager_OnChangeStars(ResourceManager.Instance.Stars);
		}

		private void OnDisable()
		{
			if (!ResourceManager.IsNull)
			{
				ResourceManager.Instance.OnChangeStars -= ResourceManager_OnChangeStars;
			}
		}

		private void ResourceManager_OnChangeStars(int value)
		{
			// Ignores `value`; `AnimCollectStars` reads `Stars` from the resource manager itself.
			AnimCollectStars();
		}

		public void ClickStars()
		{
			if (!game.IsGameOver)
			{
				uiController.AnimShowShopStarsPopup();
			}
		}

		private void AnimCollectStars()
		{
			starsCountText.text = ResourceManager.Instance.Stars.ToString();
			// Scales the text up to 1.1 over 0.3 s, then back to 1 over 0.1 s.
			DOTween.Sequence()
				.Append(starsCountText.GetComponent<RectTransform>().DOScale(1.1f, .3f))
				.Append(starsCountText.GetComponent<RectTransform>().DOScale(1f, .1f));
		}
	}
}
