/*
 * Backs a starter-pack popup. The popup shows a translated countdown, refreshed on each timer tick
 * from `rm.StarterPack`. Buying goes through `purchaser` unless the device is offline. When the
 * offer ends while its screen is shown, the game returns to the previous state.
 */
using Assets.Scripts.Synonia;
using PririRix.Lang;
using TMPro;
using UnityEngine;

namespace PririRix.TwoForTwo
{
	public class UIStarterPack : UIPopup
	{
		[SerializeField] private Assets.Scripts.Synonia.GameManager game;
		[SerializeField] private UIController uiController;
		[SerializeField] private Purchaser purchaser;
		[SerializeField] private TextMeshProUGUI timer;

		private ResourceManager rm;

		private void Awake()
		{
			rm = ResourceManager.Instance;
		}

		private void OnEnable()
		{
			// Writes the timer text before subscribing, so the popup never shows a stale value
			// while it waits for the first tick.
			StarterPack_OnUpdateTime();

			rm.StarterPack.OnUpdateTime += StarterPack_OnUpdateTime;
			rm.StarterPack.OnFinished += StarterPack_OnFinished;
		}

		private void OnDisable()
		{
			if (!ResourceManager.IsNull)
			{
				rm.StarterPack.OnUpdateTime -= StarterPack_OnUpdateTime;
				rm.StarterPack.OnFinished -= StarterPack_OnFinished;
			}
		}

		private void StarterPack_OnUpdateTime()
		{
			timer.SetText(LangManager.Instance.Get("StarterPackTimeLeft") + " " + rm.StarterPack.ShortPrintTime);
		}

		public void ClickBuy()
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				// Both popup callbacks only hide the message popup. The purchase is not retried.
				uiController.MessagePopupWindow.SetValues(UIMessagePopup.MessageType.OneBtn,
					LangManager.Instance.Get("NoInternetConnection"), () => { uiController.AnimHideMessagePopup(); },
					() => { uiController.AnimHideMessagePopup(); });

				uiController.AnimShowMessagePopup();
			}
			else
			{
				purchaser.BuyStarterPack();
			}
		}

		private void StarterPack_OnFinished()
		{
			// Reverts only when the starter-pack state is the one showing, so an offer that ends
			// elsewhere leaves the current screen alone.
			if (game.GetGameState().state == State.StartedPack)
			{
				game.ChangePrevGameState();
			}
		}
	}
}
