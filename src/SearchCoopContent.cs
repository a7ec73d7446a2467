/*
 * Runs the coop search tab: it lists joinable coops for a chosen language and looks up a single
 * coop by typed name, opening the coop menu dialog on a hit. Load reads the coop settings and the
 * default language code. Show requests a fresh list only when none is held or the last one is
 * older than cacheTime. Picking a language in the selection dialog fetches the flag sprite and the
 * joinable list again, and clicking a row or a successful search opens the coop detail view.
 */
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Core.Localization;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
	public class SearchCoopContent : ADialogContent
	{
		[SerializeField] private Button searchButton;
		[SerializeField] private TMP_InputField searchInputField;
		[SerializeField] private TMP_Text loadingTextfield;

		[SerializeField] private CoopSearchListController searchResultList;
		[SerializeField] private GameObject searchResultListGO;

		[SerializeField] private Button languageFilterButton;
		[SerializeField] private Image languageFilterImage;

		/// <summary>
		/// Seconds a fetched list stays valid before Show reloads it, measured in real time since
		/// startup.
		/// </summary>
		[SerializeField] private float cacheTime;

		[Header("Floating text")]
		[SerializeField, LocalizedString] private string notFoundTextId;
		[SerializeField, LocalizedString] private string atLeastOneLetterTextId;

		[Header("Layout Groups")]
		[SerializeField] private LayoutGroup[] layoutGroups;

		private ScreenIdentifier CoopMenuScreenId;

		/// <summary>
		/// Anchor for tooltips, taken from the search button's position when a list arrives.
		/// </summary>
		private Vector3 tooltipPositionSearch;
		private string localizedCoopNotFoundString;
		private string localizedAtLeastOneLetter;

		private CoopData[] searchData;
		private float lastUpdateTimestamp;

		private string selectedLanguageCode;

		/// <summary>
		/// Name of the flag sprite last requested. It lets OnFlagLoaded ignore sprites from earlier
		/// requests after the language changed.
		/// </summary>
		private string currentFlagAssetName;

		private coopSettingType coopSettings;

		#region UI State implementation
		public override void Load()
		{
			CoopMenuScreenId = ScreenIdentifierType.CoopMenuDialogIdentifier;

			searchResultList.Init(OnCoopItemClicked);

			localizedCoopNotFoundString = Localize.Text(notFoundTextId);
			localizedAtLeastOneLetter = Localize.Text(atLeastOneLetterTextId);

			// Coop settings come from balancing id 1. Their coopLanguage list supplies both the
			// default code and the filter choices.
			coopSettings = BalancingDataService.GetBalancingData<coopSettingType>(1);
			selectedLanguageCode = CoopHelper.GetDefaultLanguageCode(coopSettings.coopLanguage);
		}

		public override void Show()
		{
			ActivateLayout();
			searchButton.enabled = true;
			searchButton.onClick.AddListener(OnSearchButtonClicked);
			languageFilterButton.onClick.AddListener(OnLanguageFilterClicked);

			// With a cacheTime of 60, a list fetched 45 seconds ago is kept and one fetched 90
			// seconds ago is reloaded.
			if (searchData == null || TimeUtil.RealTimeSinceStartup - lastUpdateTimestamp > cacheTime)
			{
				loadingTextfield.enabled = true;
				UpdateLanguageFilter();
			}
			else
			{
				loadingTextfield.enabled = false;
			}
		}

		public override void Hide()
		{
			DeactivateLayout();
			searchButton.onClick.RemoveListener(OnSearchButtonClicked);
			languageFilterButton.onClick.RemoveListener(OnLanguageFilterClicked);
		}

		public override void Unload()
		{
			searchData = null;
		}
		#endregion

		private void UpdateLanguageFilter()
		{
			// Flag sprite names follow code plus FlagIcn, so the code en gives enFlagIcn.
			currentFlagAssetName = $"{selectedLanguageCode}FlagIcn";
			AssetBundleService.Get<Sprite>(currentFlagAssetName).Then(OnFlagLoaded, OnFlagLoadFailed);
			// Only coops with the Joinable policy are requested, filtered by the selected
			// language.
			GetJoinableCoopsServerAction.Send(CoopJoinPolicyType.Joinable, selectedLanguageCode, OnSearchListSuccess, OnSearchListFailed);
		}

		private void OnFlagLoaded(Sprite flagAsset)
		{
			// A sprite whose name no longer matches the latest request is dropped, so a slow
			// earlier load cannot replace the current flag.
			if (!string.IsNullOrEmpty(currentFlagAssetName) && currentFlagAssetName == flagAsset.name)
			{
				languageFilterImage.sprite = flagAsset;
				languageFilterImage.enabled = true;
			}
		}

		private void OnFlagLoadFailed(Exception exception)
		{
			languageFilterImage.enabled = false;
		}

		private void OnSearchListSuccess(CoopData[] coopData)
		{
			tooltipPositionSearch = searchButton.transform.position;
			lastUpdateTimestamp = TimeUtil.RealTimeSinceStartup;
			loadingTextfield.enabled = false;
			// A null result hides the list rather than showing old rows.
			if (coopData == null)
			{
				Debug.Log("No joinable coop found");
				searchResultListGO.SetActive(false);
			}
			else
			{
				Debug.Log(coopData.Length + " joinable coops found");
				searchResultListGO.SetActive(true);
				searchResultList.SetData(coopData);
				searchResultList.JumpToIndex(0);
			}
		}

		private void OnSearchListFailed(StatusCode statusCode)
		{
			loadingTextfield.enabled = false;
		}

		private void OnSearchButtonClicked()
		{
			int length = searchInputField.text.Length;
			// Empty input shows a hint and sends nothing. Any non-empty text is sent, including
			// spaces only.
			if (length == 0)
			{
				TooltipService.DropTooltip(localizedAtLeastOneLetter, tooltipPositionSearch);
				return;
			}
			// The button stays disabled until the search returns, and both result handlers
			// re-enable it.
			searchButton.enabled = false;
			SearchCoopServerAction.Send(searchInputField.text, OnSearchSuccessful, OnSearchFailed);
		}

		private void OnSearchSuccessful(long coopId)
		{
			searchButton.enabled = true;

			// Only a positive id counts as a found coop. Zero or less shows the not-found tooltip.
			if (coopId > 0)
			{
				CoopMenuDialogProperties properties = new CoopMenuDialogProperties { DetailViewCoopId = coopId };
				UIService.OpenDialog(new OpenDialogVO(CoopMenuScreenId, properties));
			}
			else
			{
				TooltipService.DropTooltip(localizedCoopNotFoundString, tooltipPositionSearch);
			}
		}

		private void OnSearchFailed(StatusCode statusCode)
		{
			searchButton.enabled = true;
			TooltipService.DropTooltip(localizedCoopNotFoundString, tooltipPositionSearch);
		}

		private void OnCoopItemClicked(long coopId)
		{
			CoopMenuDialogProperties properties = new CoopMenuDialogProperties { DetailViewCoopId = coopId };
			UIService.OpenDialog(new OpenDialogVO(CoopMenuScreenId, properties));
		}

		private void DeactivateLayout()
		{
			for (int i = 0; i < layoutGroups.Length; i++)
			{
				layoutGroups[i].enabled = false;
			}
		}

		private void ActivateLayout()
		{
			for (int i = 0; i < layoutGroups.Length; i++)
			{
				layoutGroups[i].enabled = true;
			}
		}

		private void OnLanguageFilterClicked()
		{
			string[] languageTexts = new string[coopSettings.coopLanguage.Length];
			string[] flagSpriteNames = new string[coopSettings.coopLanguage.Length];

			// Stays -1 when the selected code matches no configured language.
			int preSelctedIndex = -1;
			for (int i = 0; i < coopSettings.coopLanguage.Length; i++)
			{
				// Lower-casing keeps the comparison with selectedLanguageCode, the localization
				// key and the sprite name in one form.
				string languageCode = coopSettings.coopLanguage[i].languageCode.ToLower();
				languageTexts[i] = Localize.Text("coopLanguage_" + languageCode);
				flagSpriteNames[i] = $"{languageCode}FlagIcn";
				if (languageCode == selectedLanguageCode)
				{
					preSelctedIndex = i;
				}
			}

			SelectionDialogProperties languageSelectionProperties = new SelectionDialogProperties
			{
				SuccessCallback = OnLanguageSelected,
				ItemIconNames = flagSpriteNames,
				ItemTexts = languageTexts,
				TitleText = Localize.Text("selectLanguage"),
				preSelectedIndex = preSelctedIndex
			};

			UIService.OpenDialog(new OpenDialogVO(new ScreenIdentifier("SelectionDialog", "Coop-Languages"), languageSelectionProperties, DialogPriority.Foreground));
		}

		private void OnLanguageSelected(int languageIndex)
		{
			// The index points into coopLanguage in the same order the selection dialog was given.
			selectedLanguageCode = coopSettings.coopLanguage[languageIndex].languageCode.ToLower();
			UpdateLanguageFilter();
		}
	}
}
