/*
 * Shows one skin in the skins list: its localized title, its colors, three preview grid items and
 * one action button. Set binds the cell to its owning UISkins and a Skin, and the select, buy and
 * already-selected buttons forward that skin's Id back to the owner. UpdateButtons picks which
 * button shows from ownership and the current skin. Before Set runs, skin is null, so OnEnable
 * only refreshes the button labels.
 */
using Assets.Scripts.Synonia;
using PririRix.Lang;
using UnityEngine;
using UnityEngine.UI;

namespace PririRix.TwoForTwo
{
	public class UISkinCell : MonoBehaviour
	{
		[SerializeField] private Text title;
		[SerializeField] private Image background;
		[SerializeField] private RectTransform content;
		[SerializeField] private GameObject newStiker;

		[Header("Buttons")]
		[SerializeField] private GameObject selected;
		[SerializeField] private Text selectedText;
		[SerializeField] private GameObject useBtn;
		[SerializeField] private Text useText;
		[SerializeField] private GameObject buyBtn;
		[SerializeField] private Text cost;

		/// <summary>
		/// Both are null until Set. The three button handlers dereference them, so they need Set to
		/// have run.
		/// </summary>
		private UISkins uiSkins;
		private Skin skin;

		private UIGridItem item1;
		private UIGridItem item2;
		private UIGridItem item3;

		/// <summary>
		/// Offsets for the three previews: two side by side above centre, one centred below.
		/// </summary>
		private Vector2 anchoredPos1 = new Vector2 (-32, 6);
		private Vector2 anchoredPos2 = new Vector2(32, 6);
		private Vector2 anchoredPos3 = new Vector2(0, -34);

		private void OnEnable()
		{
			UpdateButtons();
			LanguageManager_OnChangeLanguage(LangManager.Instance);
		}

		public void Set(UISkins uiSkins, Skin skin)
		{
			this.uiSkins = uiSkins;
			this.skin = skin;
			title.text = LangManager.Instance.Get("Skin" + skin.Name);
			title.color = skin.UIShopTitleColor;
			background.color = skin.BackgroundColor;
			background.sprite = skin.BackgroundSprite;

			// Each call instantiates three new items from the skin's prefab under content, passing
			// the values 2, 4 and 8 in turn.
			item1 = Instantiate(skin.UIItemPrefab);
			item1.transform.SetParent(content, false);
			item1.UpdateValues(skin, 2);
			item1.RectTr.anchoredPosition = anchoredPos1;

			item2 = Instantiate(skin.UIItemPrefab);
			item2.transform.SetParent(content, false);
			item2.UpdateValues(skin, 4);
			item2.RectTr.anchoredPosition = anchoredPos2;

			item3 = Instantiate(skin.UIItemPrefab);
			item3.transform.SetParent(content, false);
			item3.UpdateValues(skin, 8);
			item3.RectTr.anchoredPosition = anchoredPos3;

			UpdateButtons();
		}

		public void SelectSkin()
		{
			uiSkins.OnSelectSkin(skin.Id);
		}

		public void BuySkin()
		{
			uiSkins.OnBuySkin(skin.Id);
		}

		public void AlreadySelectedSkin()
		{
			uiSkins.OnAlreadySelectedSkin(skin.Id);
		}

		public void UpdateButtons()
		{
			// Three outcomes: owned and current shows the selected marker; owned but not current
			// shows the use button; not owned shows the buy button with the price from uiSkins.
			if (skin != null)
			{
				if (ResourceManager.Instance.Skins.IsBuySkin(skin.Id))
				{
					buyBtn.SetActive(false);
					if (ResourceManager.Instance.Skins.CurrentSkinId == skin.Id)
					{
						selected.SetActive(true);
						useBtn.SetActive(false);
					}
					else
					{
						selected.SetActive(false);
						useBtn.SetActive(true);
					}
				}
				else
				{
					cost.text = uiSkins.GetPriceById(skin.Id);
					buyBtn.SetActive(true);
					selected.SetActive(false);
					useBtn.SetActive(false);
				}

				// hack on the go. New tag.
				if (skin.Id == 11 || skin.Id == 12 || skin.Id == 13 || skin.Id == 14 || skin.Id == 15 || skin.Id == 16) {
					// For Ids 11 through 16 the sticker shows until the skin has been used; for
					// any other Id its active state is left as the prefab set it.
					newStiker.gameObject.SetActive(!ResourceManager.Instance.Skins.IsAlreadyUsedSkin(skin.Id));
				}
			}
		}

		/// <summary>
		/// Called directly from OnEnable, so the labels and title are re-read from the current
		/// language on every enable; the parameter is not used.
		/// </summary>
		private void LanguageManager_OnChangeLanguage(LangManager thisLanguageManager)
		{
			selectedText.text = LangManager.Instance.Get("Selected").ToUpper();
			useText.text = LangManager.Instance.Get("Use").ToUpper();
			if (skin != null)
			{
				title.text = LangManager.Instance.Get("Skin" + skin.Name);
			}
		}
	}
}
