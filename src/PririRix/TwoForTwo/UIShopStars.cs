/*
 * Runs the star shop popup, which offers stars for a rewarded video, four paid star packs and the
 * remove-ads purchase. OnEnable subscribes to no-ads changes, applies the current value, and
 * resets the rewarded button from whether a video is ready. ClickBuyStars picks an action from the
 * button id. Paid purchases go through the purchaser, tagged with the source passed earlier to
 * SetClickSource. IsAlreadyLookedAd reports whether a video finished playing since the popup was
 * last enabled.
 */
using Assets.Scripts.Synonia;
using Assets.Scripts.Synonia.Data;
using PririRix.Lang;
using UnityEngine;
using UnityEngine.UI;

namespace PririRix.TwoForTwo
{
	public class UIShopStars : UIPopup
	{
		[SerializeField] private UIController uiController;
		[SerializeField] private SoundManager soundManager;

		[SerializeField] private Button rwdBuyBtn;
		[SerializeField] private Purchaser purchaser;
		[SerializeField] private Image rwdStarsIcon;

		[SerializeField] private Button isNoAdsButton;
		[SerializeField] private Text isNoAdsPriceText;

		private bool isAlreadyLookedAd;
		public bool IsAlreadyLookedAd
		{ get { return isAlreadyLookedAd; } }

		/// <summary>
		/// Attribution source for pack purchases. It stays null until SetClickSource is called, so
		/// callers should set it before a pack button can be pressed.
		/// </summary>
		private string clickSource;

		private void OnEnable()
		{
			ResourceManager.Instance.OnChangeIsNoAds += ResourceManager_OnChangeIsNoAds;
			ResourceManager_OnChangeIsNoAds(ResourceManager.Instance.IsNoAds);

			// Reset on every opening, so IsAlreadyLookedAd reads false until a video callback
			// arrives during this opening.
			isAlreadyLookedAd = false;
			// The impression is tracked only when a video is ready. The icon takes the button's
			// normal or disabled tint so it matches the button's state.
			if (PublishingService.Instance.IsRewardedVideoReady())
			{
				rwdBuyBtn.interactable = true;

                GameAnalytics.Instance.TrackRVImpression(GAEvent.SHOP_STARS_25.ToString());
                DeltaDNAAnalytics.Instance.TrackRVImpression(ResourceManager.Instance, "coins shop window", "25 coins");

                rwdStarsIcon.color = rwdBuyBtn.colors.normalColor;
			}
			else
			{
				rwdBuyBtn.interactable = false;
				rwdStarsIcon.color = rwdBuyBtn.colors.disabledColor;
			}
		}

		private void OnDisable()
		{
			if (!ResourceManager.IsNull)
			{
				ResourceManager.Instance.OnChangeIsNoAds -= ResourceManager_OnChangeIsNoAds;
			}
		}

		/// <summary>
		/// ClickBuyStars.
		/// 0 - rewarded video.
		/// 1 - small Pack.
		/// 2 - big Pack.
		/// 3 - large Pack.
		/// 4 - huge Pack.
		/// </summary>
		/// <param name="id"></param>
		public void ClickBuyStars(int id)
		{
			// Ids outside 0 to 4 match no case and do nothing.
			switch (id)
			{
				case 0:
					// The button is disabled before the video starts so it cannot be triggered
					// twice; nothing here re-enables it until the next OnEnable.
					rwdBuyBtn.interactable = false;
					rwdStarsIcon.color = rwdBuyBtn.colors.disabledColor;

                    GameAnalytics.Instance.TrackRV(GAEvent.SHOP_STARS_25.ToString());
                    DeltaDNAAnalytics.Instance.TrackRVClicked(ResourceManager.Instance, "coins shop window", "25 coins");

                    PublishingService.Instance.ShowRewardedVideo(
						delegate(bool isComplete)
						{
							// Only a completed video adds 25 stars and the completion events,
							// while isAlreadyLookedAd is set whichever way the video ends.
							if (isComplete)
							{
								ResourceManager.Instance.Stars += 25;


                                GameAnalytics.Instance.TrackRVComplete(GAEvent.SHOP_STARS_25.ToString());
                                DeltaDNAAnalytics.Instance.TrackRVWatched(ResourceManager.Instance, "coins shop window", "25 coins");
                                DeltaDNAAnalytics.Instance.TrackReceiveCoins(ResourceManager.Instance, 25, "Reward coins for watched RV", "RV");
							}
							isAlreadyLookedAd = true;
						}
					);
					break;
				case 1:
					// Cases 1 to 4 share this pattern: show the offline message, or, when online,
					// pass clickSource to the purchaser, buy that pack and report the click with
					// that pack's product id.
					if (Application.internetReachability == NetworkReachability.NotReachable)
					{
						uiController.MessagePopupWindow.SetValues(
							UIMessagePopup.MessageType.OneBtn,
							LangManager.Instance.Get("NoInternetConnection"),
							() =>
							{
								uiController.AnimHideMessagePopup();
							},
							() =>
							{
								uiController.AnimHideMessagePopup();
							}
						);
						uiController.AnimShowMessagePopup();
					}
					else
					{
						purchaser.SetShopSource(clickSource);
						purchaser.BuySmallCoinsPack();
						
									DeltaDNAAnalytics.Instance.TrackShopClicked(ResourceManager.Instance, "coins", clickSource, "com.norsano.twodots.small", purchaser.GetMetadataByProductId("com.norsano.twodots.small"));
						
					}
					break;
				case 2:
					if (Application.internetReachability == NetworkReachability.NotReachable)
					{
						uiController.MessagePopupWindow.SetValues(
							UIMessagePopup.MessageType.OneBtn,
							LangManager.Instance.Get("NoInternetConnection"),
							() =>
							{
								uiController.AnimHideMessagePopup();
							},
							() =>
							{
								uiController.AnimHideMessagePopup();
							}
						);
						uiController.AnimShowMessagePopup();
					}
					else
					{
						purchaser.SetShopSource(clickSource);
						purchaser.BuyBigCoinsPack();
						
									DeltaDNAAnalytics.Instance.TrackShopClicked(ResourceManager.Instance, "coins", clickSource, "com.norsano.twodots.big", purchaser.GetMetadataByProductId("com.norsano.twodots.big"));
						
					}
					break;
				case 3:
					if (Application.internetReachability == NetworkReachability.NotReachable)
					{
						uiController.MessagePopupWindow.SetValues(
							UIMessagePopup.MessageType.OneBtn,
							LangManager.Instance.Get("NoInternetConnection"),
							() =>
							{
								uiController.AnimHideMessagePopup();
							},
							() =>
							{
								uiController.AnimHideMessagePopup();
							}
						);
						uiController.AnimShowMessagePopup();
					}
					else
					{
						purchaser.SetShopSource(clickSource);
						purchaser.BuyLargeCoinsPack();

                        DeltaDNAAnalytics.Instance.TrackShopClicked(ResourceManager.Instance, "coins", clickSource, "com.norsano.twodots.large", purchaser.GetMetadataByProductId("com.norsano.twodots.large"));
                    }
					break;
				case 4:
					if (Application.internetReachability == NetworkReachability.NotReachable)
					{
						uiController.MessagePopupWindow.SetValues(
							UIMessagePopup.MessageType.OneBtn,
							LangManager.Instance.Get("NoInternetConnection"),
							() =>
							{
								uiController.AnimHideMessagePopup();
							},
							() =>
							{
								uiController.AnimHideMessagePopup();
							}
						);
						uiController.AnimShowMessagePopup();
					}
					else
					{
						purchaser.SetShopSource(clickSource);
						purchaser.BuyHugeCoinsPack();

                        DeltaDNAAnalytics.Instance.TrackShopClicked(ResourceManager.Instance, "coins", clickSource, "com.norsano.twodots.giantcoins", purchaser.GetMetadataByProductId("com.norsano.twodots.giantcoins"));
                    }
					break;
			}
		}

		private void ResourceManager_OnChangeIsNoAds(bool value)
		{
			isNoAdsButton.interactable = !value;
			// The price text takes the button image's color with only the alpha replaced. For
			// example, white (255,255,255,255) becomes (255,255,255,60) when no-ads is owned and
			// stays at alpha 255 otherwise.
			Color32 color = isNoAdsButton.image.color;
			color.a = value ? (byte)60 : (byte)255;
			isNoAdsPriceText.color = color;
		}

		/// <summary>
		/// Unlike the packs, remove-ads always uses the fixed "coins_shop" source and ignores
		/// clickSource.
		/// </summary>
		public void BuyRemoveAds()
		{
			if (ResourceManager.Instance.IsNoAds)
			{
				soundManager.PlaySound(SoundName.UINegativeClick);
			}
			else
			{
				soundManager.PlaySound(SoundName.UIClick);

				if (Application.internetReachability == NetworkReachability.NotReachable)
				{
					uiController.MessagePopupWindow.SetValues(
						UIMessagePopup.MessageType.OneBtn,
						LangManager.Instance.Get("NoInternetConnection"),
						() =>
						{
							uiController.AnimHideMessagePopup();
						},
						() =>
						{
							uiController.AnimHideMessagePopup();
						}
					);
					uiController.AnimShowMessagePopup();
				}
				else
				{
					purchaser.SetShopSource("coins_shop");
					purchaser.BuyRemoveAds();
                    DeltaDNAAnalytics.Instance.TrackShopClicked(ResourceManager.Instance, "coins_shop", "coins_shop", "com.norsano.twodots.noads", purchaser.GetMetadataByProductId("com.norsano.twodots.noads"));

                }
				// Tracked after both the offline and online branches, but not when no-ads is
				// already owned.
				GameAnalytics.Instance.TrackPauseMenuClicks(GAEvent.no_ads.ToString());
			}
		}

		public void SetClickSource(string source)
		{
			clickSource = source;
		}
	}
}
