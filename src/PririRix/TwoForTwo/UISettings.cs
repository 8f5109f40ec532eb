/*
 * Runs the settings panel: sound and music toggles, the remove-ads purchase, restore purchases,
 * game-services sign-in, leaderboards, achievements and two external pages. OnEnable subscribes to
 * change events from the sound manager, the resource manager, the language manager and the
 * purchaser, and OnDisable removes the same handlers. Each handler is also called once on enable
 * with the current value, so the buttons are correct before any event fires. The sign-in button is
 * refreshed by a half-second polling coroutine, by language changes and by sign-in/out callbacks.
 * Every online-only action first checks reachability and, when offline, shows a one-button message
 * whose two callbacks both just hide it.
 */
using Assets.Scripts.Synonia;
using Assets.Scripts.Synonia.Data;
using PririRix.Lang;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace PririRix.TwoForTwo
{
	public class UISettings : UIPopup
	{
		[SerializeField] private UIController uiContoller;
		[SerializeField] private Purchaser purchaser;
		[SerializeField] private SoundManager soundManager;

		[SerializeField] private Image soundButtonImage;
		[SerializeField] private Sprite soundOnSprite;
		[SerializeField] private Sprite soundOffSprite;

		[SerializeField] private Image musicButtonImage;
		[SerializeField] private Sprite musicOnSprite;
		[SerializeField] private Sprite musicOffSprite;

		[SerializeField] private Button isNoAdsButton;
		[SerializeField] private Text isNoAdsText;
		[SerializeField] private Color32 activeColorIsNoAds;
		[SerializeField] private Color32 disableColorIsNoAds;

		[SerializeField] private Color32 activeColorRestorePurchases;
		[SerializeField] private Color32 disableColorRestorePurchases;
		[SerializeField] private Button restorePurchasesButton;
		/// <summary>
		/// Time.time of the last accepted restore click; RestorePurchases uses it to ignore
		/// repeated taps.
		/// </summary>
		private float latestClickRestore;

		[Header("Play game services button")]
		[SerializeField] private Button gpgBtn;
		[SerializeField] private Text gpgText;
		[SerializeField] private Image gpgIcon;
		[SerializeField] private Sprite gpgActiveIcon;
		[SerializeField] private Sprite gpgDeactiveIcon;

		/// <summary>
		/// Handle to the polling coroutine, kept so OnEnable and OnDisable can stop the running
		/// instance.
		/// </summary>
		Coroutine coroutineUpdateGPGBtn;

		/// <summary>
		/// The restore button is hidden and the sign-in button shown, whatever state the scene gave
		/// them.
		/// </summary>
		private void Start()
		{
			restorePurchasesButton.gameObject.SetActive(false);
			gpgBtn.gameObject.SetActive(true);
		}

		private void OnEnable()
		{
			ResourceManager.Instance.OnChangeIsNoAds += ResourceManager_OnChangeIsNoAds;
			soundManager.OnChangeEnabledSound += SoundManager_OnChangeEnabledSound;
			soundManager.OnChangeEnabledMusic += SoundManager_OnChangeEnabledMusic;


			// These direct calls with current values give the sprites and the no-ads button their
			// state now, instead of waiting for the next change event.
			SoundManager_OnChangeEnabledSound(soundManager.IsSoundEnabled);
			SoundManager_OnChangeEnabledMusic(soundManager.IsMusicEnabled);

			ResourceManager_OnChangeIsNoAds(ResourceManager.Instance.IsNoAds);
			LangManager.Instance.OnChangeLanguage += LanguageManager_OnChangeLanguage;
			purchaser.OnRestorePurchasesComplete += IAP_OnRestorePurchasesComplete;

			// Stopping any earlier instance first means only one polling loop runs per enable.
			if (coroutineUpdateGPGBtn != null)
			{
				StopCoroutine(coroutineUpdateGPGBtn);
			}
			coroutineUpdateGPGBtn = StartCoroutine(UpdateGPGBtnCoroutine());
		}

		private void OnDisable()
		{
			purchaser.OnRestorePurchasesComplete -= IAP_OnRestorePurchasesComplete;
			if(soundManager != null)
			{
				soundManager.OnChangeEnabledSound -= SoundManager_OnChangeEnabledSound;
				soundManager.OnChangeEnabledMusic -= SoundManager_OnChangeEnabledMusic;
			}

			// The singletons are checked with IsNull, so the handlers are removed only while those
			// instances still exist.
			if (!ResourceManager.IsNull)
			{
				ResourceManager.Instance.OnChangeIsNoAds -= ResourceManager_OnChangeIsNoAds;
			}

			if (!LangManager.IsNull)
			{
				LangManager.Instance.OnChangeLanguage -= LanguageManager_OnChangeLanguage;
			}

			if (coroutineUpdateGPGBtn != null)
			{
				StopCoroutine(coroutineUpdateGPGBtn);
			}
		}

		private IEnumerator UpdateGPGBtnCoroutine()
		{
			// Polling every half second lets the button follow sign-in changes that raise no event
			// here; the loop ends only when OnDisable stops it.
			while (true)
			{
				UpdateGPGBtn();
				yield return new WaitForSeconds(0.5f);
			}
		}
		

		private void LanguageManager_OnChangeLanguage(LangManager thisLanguageManager)
		{
			UpdateGPGBtn();
		}

		private void SoundManager_OnChangeEnabledSound(bool value)
		{
			soundButtonImage.sprite = value ? soundOnSprite : soundOffSprite;
		}

		private void SoundManager_OnChangeEnabledMusic(bool value)
		{
			musicButtonImage.sprite = value ? musicOnSprite : musicOffSprite;
		}

		private void ResourceManager_OnChangeIsNoAds(bool value)
		{
			// Once no-ads is owned, the button stops taking clicks and its text switches to the
			// disabled color; otherwise the active color is used.
			isNoAdsButton.interactable = !value;
			isNoAdsText.color = value ? disableColorIsNoAds : activeColorIsNoAds;
		}

		/// <summary>
		/// When online, it toggles sign-in: signed in leads to SignOut, otherwise SignIn. Both
		/// callbacks refresh the button whatever the result.
		/// </summary>
		public void ClickGPGSign()
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				uiContoller.MessagePopupWindow.SetValues(
						UIMessagePopup.MessageType.OneBtn,
						LangManager.Instance.Get("NoInternetConnection"),
						() =>
						{
							uiContoller.AnimHideMessagePopup();
						},
						() =>
						{
							uiContoller.AnimHideMessagePopup();
						}
					);
				uiContoller.AnimShowMessagePopup();
			}
			else
			{
				if (GameServicesIntegration.Instance.IsAuthenticated)
				{
					GameServicesIntegration.Instance.SignOut(isResult =>
					{
						UpdateGPGBtn();
					});
				}
				else
				{
					GameServicesIntegration.Instance.SignIn(isResult =>
					{
						UpdateGPGBtn();
					});
				}
			}
		}

		public void UpdateGPGBtn()
		{
			// Signed in shows the sign-out text with the deactive icon; signed out shows the
			// sign-in text with the active icon.
			gpgText.text = GameServicesIntegration.Instance.IsAuthenticated ? LangManager.Instance.Get("GPGSignOut") : LangManager.Instance.Get("GPGSignIn");
			gpgIcon.sprite = GameServicesIntegration.Instance.IsAuthenticated ? gpgDeactiveIcon : gpgActiveIcon;
		}

		public void BuyRemoveAds()
		{
			// When no-ads is already owned, the click only plays the negative sound and starts no
			// purchase.
			if (ResourceManager.Instance.IsNoAds)
			{
				soundManager.PlaySound(SoundName.UINegativeClick);
			}
			else
			{
				soundManager.PlaySound(SoundName.UIClick);

				if (Application.internetReachability == NetworkReachability.NotReachable)
				{
					uiContoller.MessagePopupWindow.SetValues(
						UIMessagePopup.MessageType.OneBtn,
						LangManager.Instance.Get("NoInternetConnection"),
						() =>
						{
							uiContoller.AnimHideMessagePopup();
						},
						() =>
						{
							uiContoller.AnimHideMessagePopup();
						}
					);
					uiContoller.AnimShowMessagePopup();
				}
				else
				{                    
					// The shop source is set before the purchase so the purchaser can attribute
					// it; the click is reported to analytics afterwards.
					purchaser.SetShopSource("settings");
					purchaser.BuyRemoveAds();
                    DeltaDNAAnalytics.Instance.TrackShopClicked(ResourceManager.Instance, "settings", "settings", "com.norsano.twodots.noads", purchaser.GetMetadataByProductId("com.norsano.twodots.noads"));
                }
			}
		}

		public void RestorePurchases()
		{
			// Ignores taps within half a second of the last accepted one. For example, with the
			// last tap at 10.0s, a tap at 10.4s returns (10.5 >= 10.4) and a tap at 10.6s goes
			// through.
			if (latestClickRestore + 0.5F >= Time.time) return;

			// The PlayerPrefs flag is written once a restore result arrives. From then on, every
			// tap only plays the negative sound, and this persists across sessions.
			if (PlayerPrefs.GetInt("IS_ALREADY_RESTORE", 0) == 1)
			{
				soundManager.PlaySound(SoundName.UINegativeClick);
			}
			else
			{
				if (Application.internetReachability == NetworkReachability.NotReachable)
				{
					uiContoller.MessagePopupWindow.SetValues(
						UIMessagePopup.MessageType.OneBtn,
						LangManager.Instance.Get("NoInternetConnection"),
						() =>
						{
							uiContoller.AnimHideMessagePopup();
						},
						() =>
						{
							uiContoller.AnimHideMessagePopup();
						}
					);
					uiContoller.AnimShowMessagePopup();
				}
				else
				{
					purchaser.RestorePurchases();
				}
				// The click sound plays both after the offline message and after a restore starts.
				soundManager.PlaySound(SoundName.UIClick);
			}
			// The timestamp also updates on refused taps, so each of them restarts the half-second
			// window.
			latestClickRestore = Time.time;
		}

		/// <summary>
		/// A success or a failure each show their own message. Both set the flag, so one completed
		/// restore attempt disables further ones whatever its result.
		/// </summary>
		void IAP_OnRestorePurchasesComplete(bool result)
		{
			if (result)
			{
				uiContoller.MessagePopupWindow.SetValues(
					UIMessagePopup.MessageType.OneBtn,
					LangManager.Instance.Get("RestoredSuccessfully"),
					() =>
					{
						uiContoller.AnimHideMessagePopup();
					},
					() =>
					{
						uiContoller.AnimHideMessagePopup();
					}
				);
				uiContoller.AnimShowMessagePopup();
			}
			else
			{
				uiContoller.MessagePopupWindow.SetValues(
					UIMessagePopup.MessageType.OneBtn,
					LangManager.Instance.Get("NoPreviouslyMadePurchases"),
					() =>
					{
						uiContoller.AnimHideMessagePopup();
					},
					() =>
					{
						uiContoller.AnimHideMessagePopup();
					}
				);
				uiContoller.AnimShowMessagePopup();
			}
			PlayerPrefs.SetInt("IS_ALREADY_RESTORE", 1);
			UpdateRestorePurchasesBtn();
		}

		private void UpdateRestorePurchasesBtn()
		{
			// The button tint follows the same PlayerPrefs flag that RestorePurchases checks:
			// disabled color once set, active color otherwise.
			if (PlayerPrefs.GetInt("IS_ALREADY_RESTORE", 0) == 1)
			{
				restorePurchasesButton.image.color = disableColorRestorePurchases;
			}
			else
			{
				restorePurchasesButton.image.color = activeColorRestorePurchases;
			}
		}

		/// <summary>
		/// Same offline guard as the other online actions; online, it hands over to the game
		/// services to show leaderboards.
		/// </summary>
		public void ShowLeaderboard()
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				uiContoller.MessagePopupWindow.SetValues(
						UIMessagePopup.MessageType.OneBtn,
						LangManager.Instance.Get("NoInternetConnection"),
						() =>
						{
							uiContoller.AnimHideMessagePopup();
						},
						() =>
						{
							uiContoller.AnimHideMessagePopup();
						}
					);
				uiContoller.AnimShowMessagePopup();
			}
			else
			{
				GameServicesIntegration.Instance.ShowLeaderboards();
			}
		}

		public void ShowAchievements()
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				uiContoller.MessagePopupWindow.SetValues(
						UIMessagePopup.MessageType.OneBtn,
						LangManager.Instance.Get("NoInternetConnection"),
						() =>
						{
							uiContoller.AnimHideMessagePopup();
						},
						() =>
						{
							uiContoller.AnimHideMessagePopup();
						}
					);
				uiContoller.AnimShowMessagePopup();
			}
			else
			{
				GameServicesIntegration.Instance.ShowAchievements();
			}
		}

		/// <summary>
		/// Both link methods open a fixed external page through the platform's URL handler, with no
		/// reachability check.
		/// </summary>
		public void TermsOfUse()
		{
			Application.OpenURL("https://publisher.example/terms_of_use_none_multiview.html");
		}

		public void PrivacyPolicy()
		{
			Application.OpenURL("https://publisher.example/privacy_policy_none_multiview.html");
		}
	}
}
