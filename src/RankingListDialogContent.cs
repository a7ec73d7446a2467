/*
 * Shows a paged leaderboard of five rows and a separate row for the local player. The data comes
 * from a ranking server and can be filtered by language. Property updates set the icons and fetch
 * the local entry, then the first page. The navigation buttons, the player button and the search
 * field all request a page through FetchRankList, which clamps the start rank and ignores calls
 * while one is already running. RankData holds the shared state (local entry, current page, total
 * count), which drives row styling and which navigation buttons are enabled. Choosing a language
 * in the selection dialog stores its code and refetches everything.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Localization;
using PELSALIA.AoK.Generated.Balancing;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Load and Unload register and remove the widget listeners; Show and Hide only switch the
    /// layout groups on and off.
    /// </summary>
    public class RankingListDialogContent : ADialogContent<RankingListContentProperties>
    {
        /// <summary>
        /// Second part of the screen identifier for the language selection dialog that
        /// OpenFilterByLocale opens.
        /// </summary>
        private const string SelectDialogUniqueDialogId = "FilterRankingByLanguage";
        private const int StartRank = 1;
        /// <summary>
        /// Rows per page, and also the step for the previous and next buttons; at most this many
        /// rows are filled even if the server returns more entries.
        /// </summary>
        private const int PageSize = 5;

        [SerializeField]
        private GameObject searchInputContainer;
        [SerializeField]
        private TMP_InputField playerSearchInputField;
        [SerializeField]
        private Button searchButton;

        /// <summary>
        /// Page rows in display order; there must be at least PageSize of them, since row i shows
        /// the i-th entry of the page.
        /// </summary>
        [SerializeField]
        private List<RankingListItemView> rankingListItemViews;
        /// <summary>
        /// Separate row that shows the local player's own entry, whichever page is displayed.
        /// </summary>
        [SerializeField]
        private RankingListItemView playerRankingItemView;

        [SerializeField]
        private InteractableWidget topRankButton;
        [SerializeField]
        private InteractableWidget previousPageButton;
        [SerializeField]
        private InteractableWidget nextPageButton;
        [SerializeField]
        private InteractableWidget playerRankButton;

        [SerializeField]
        private Image xpImage;
        [SerializeField]
        private Image memberImage;

        [Header("Language Filter")]
        [SerializeField]
        private InteractableWidget languageFilterButton;
        [SerializeField]
        private GameObject languageFilterButtonGameObject;
        [SerializeField]
        private Image languageFilterImage;

        [SerializeField]
        private RankStyleConfiguration RankStyleConfiguration;

        /// <summary>
        /// Shared by fetches, row styling and button state; ListEntries starts as an empty list so
        /// the navigation checks work before the first page arrives.
        /// </summary>
        private readonly RankData RankData = new RankData();
        [Header("Layout Groups")]
        [SerializeField]
        private LayoutGroup[] layoutGroups;
        
        /// <summary>
        /// Language code sent with every rank request; it changes only when a different language is
        /// chosen in the filter dialog.
        /// </summary>
        private string LanguageCode = string.Empty;
        /// <summary>
        /// Guards FetchRankList so that clicks made while a page is loading are dropped, not
        /// queued.
        /// </summary>
        private bool IsFetchingRankList;

        public override void Load()
        {
            topRankButton.AddButtonClickedListener(OnDisplayFirstRanks);
            previousPageButton.AddButtonClickedListener(OnDisplayPreviousRanks);
            nextPageButton.AddButtonClickedListener(OnDisplayNextRanks);
            playerRankButton.AddButtonClickedListener(OnDisplayLocalRank);
            languageFilterButton.AddButtonClickedListener(OpenFilterByLocale);
            searchButton.onClick.AddListener(OnSearchButtonClicked);
            previousPageButton.Initialize(true);
            nextPageButton.Initialize(true);
            topRankButton.Initialize(true);
            playerRankButton.Initialize(true);

            InitListItemListeners();
            
            // No character validation, so the one field accepts both player names and numeric
            // ranks.
            this.playerSearchInputField.characterValidation = TMP_InputField.CharacterValidation.None;
        }

        public override void Show()
        {
            ActivateLayout();
        }

        public override void Hide()
        {
            DeactivateLayout();
        }

        public override void Unload()
        {
            previousPageButton.RemoveButtonClickedListener(OnDisplayPreviousRanks);
            nextPageButton.RemoveButtonClickedListener(OnDisplayNextRanks);
            topRankButton.RemoveButtonClickedListener(OnDisplayFirstRanks);
            playerRankButton.RemoveButtonClickedListener(OnDisplayLocalRank);
            languageFilterButton.RemoveButtonClickedListener(OpenFilterByLocale);
            searchButton.onClick.RemoveListener(OnSearchButtonClicked);
        }

        protected override void PropertiesUpdated(RankingListContentProperties newProperties)
        {
            xpImage.sprite = newProperties.ScoreIcon;
            memberImage.sprite = newProperties.LocalRankIcon;
            languageFilterButtonGameObject.SetActive(newProperties.IsLanguageFilterAvailable);

            // Fire-and-forget async void, so the local rank and the first page load after this
            // method has returned.
            FetchAllRanks(newProperties);
        }

        private void InitListItemListeners()
        {
            playerRankingItemView.PlayerProfileButtonClicked = OnPlayerProfileButtonClicked;
            foreach (RankingListItemView rankingListItemView in rankingListItemViews)
            {
                rankingListItemView.PlayerProfileButtonClicked = OnPlayerProfileButtonClicked;
            }
        }

        private async void FetchAllRanks(RankingListContentProperties properties)
        {
            // The local entry is fetched first so that styling the first page can already
            // highlight the player's row.
            await FetchLocalRank(properties.LocalName, properties.RankType, LanguageCode);
            await FetchRankList(StartRank, properties.RankType, LanguageCode);
        }

        private async Task FetchLocalRank(string entryName, RankType rankType, string languageCode)
        {
            RankData.LocalEntry = await RankingServerRest.FetchRank(entryName, rankType, languageCode);
            UpdateRankLevel(RankData.LocalEntry);
            UpdateLocalRankingItemView(playerRankingItemView, RankData.LocalEntry);
        }

        private async Task FetchRankList(int startRank, RankType rankType, string languageCode)
        {
            if (IsFetchingRankList)
            {
                return;
            }
            IsFetchingRankList = true;
            
            // Keeps the start between 1 and the total from the previous fetch; with no total yet
            // (0) the upper bound is 1. Example: previous from rank 3 gives 3 - 5 = -2, clamped to
            // 1; next from 96 with a total of 98 gives 101, clamped to 98.
            startRank = Mathf.Clamp(startRank, 1, Mathf.Max(RankData.TotalEntryCount, 1));

            try
            {
                RankingServerRest.RankList rankList = await RankingServerRest.FetchRankList(startRank, rankType, languageCode, PageSize);

                // Levels are derived from experience before the rows display them.
                for (int i = 0; i < rankList.Entries.Count; i++)
                {
                    UpdateRankLevel(rankList.Entries[i]);
                }

                RankData.ListEntries = rankList.Entries;
                RankData.TotalEntryCount = rankList.TotalEntryCount;

                UpdateRankingListItemViews(RankData);
            }
            finally
            {
                // Also when the fetch throws, so later page requests are not blocked.
                IsFetchingRankList = false;
            }
        }

        private void UpdateRankLevel(RankingEntryVO rankingEntry)
        {
            if (rankingEntry == null)
            {
                return;
            }
            
            // The level is computed from experience through the properties held by the base dialog
            // content.
            rankingEntry.Level = oldProperties.GetLevelFromExperience(rankingEntry.Experience, 1);
        }

        private void UpdateLocalRankingItemView(RankingListItemView rankingListItemView, RankingEntryVO rankingEntry)
        {
            rankingListItemView.ApplyData(rankingEntry);
            UpdateRankNavigationButtonsState();
        }

        private void UpdateRankingListItemViews(RankData rankData)
        {
            // Rows past the returned entries are hidden. Example: 3 entries fill rows 0 to 2 and
            // hide rows 3 and 4.
            int minRow = Mathf.Min(PageSize, rankData.ListEntries.Count);
            for (var i = 0; i < minRow; i++)
            {
                RankingListItemView rowView = rankingListItemViews[i];
                RankingEntryVO entry = rankData.ListEntries[i];
                ApplyRowData(rowView, entry);
                // Styling needs both the page index, for alternating colours, and the absolute
                // rank, for top colours and the player highlight.
                ApplyRowStyle(RankStyleConfiguration, rowView, rankData.LocalEntry, i, entry.Rank);
            }

            for (var i = minRow; i < rankingListItemViews.Count; i++)
            {
                rankingListItemViews[i].IsVisible = false;
            }

            UpdateRankNavigationButtonsState();
        }

        private void UpdateRankNavigationButtonsState()
        {
            // Top and previous share one condition: the page does not start at rank 1.
            bool previousIsEnabled = RankData.ListEntries != null && RankData.ListEntries.Count > 0 &&
                                        RankData.ListEntries[0].Rank > StartRank;
            // Next stays enabled while the last shown rank is below the total. Example: ranks 6 to
            // 10 of 12 enable it; ranks 11 and 12 of 12 do not.
            bool nextIsEnabled = RankData.ListEntries != null && RankData.ListEntries.Count > 0 &&
                                   RankData.ListEntries[RankData.ListEntries.Count - 1].Rank < RankData.TotalEntryCount;
            bool playerIsEnabled = RankData.LocalEntry != null;

            topRankButton.SetInteractable(previousIsEnabled);
            previousPageButton.SetInteractable(previousIsEnabled);
            nextPageButton.SetInteractable(nextIsEnabled);
            playerRankButton.SetInteractable(playerIsEnabled);
        }

        private static void ApplyRowData(RankingListItemView rankingListItemView, RankingEntryVO rankEntry)
        {
            rankingListItemView.ApplyData(rankEntry);
        }

        private static void ApplyRowStyle(RankStyleConfiguration style, RankingListItemView rankingListItemView, RankingEntryVO rankEntry, int index, int rank)
        {
            Color rankColor;
            string spriteName = null;
            // Precedence is the local player's row first, then the fixed top-rank colours, then
            // alternation. The player is matched by rank number alone, and only this case passes a
            // sprite name; the others pass null.
            if (rankEntry != null && rankEntry.Rank == rank)
            {
                rankColor = style.PlayerRowColor;
                spriteName = style.PlayerRowImage.name;
            }
            else if (rank <= style.FirstRowsColors.Count)
            {
                // Ranks start at 1, so rank 1 takes FirstRowsColors[0]; with three colours, ranks
                // 1 to 3 get them.
                rankColor = style.FirstRowsColors[rank - 1];
            }
            else
            {
                // Alternation uses the row index on the page, so the first row of each page that
                // has no top colour gets EvenRowColor.
                rankColor = index % 2 == 0 ? style.EvenRowColor : style.OddRowColor;
            }

            rankingListItemView.SetRowConfiguration(rankColor, spriteName);
        }

        private async void OnDisplayFirstRanks()
        {
            await FetchRankList(StartRank, oldProperties.RankType, LanguageCode);
        }

        private async void OnDisplayPreviousRanks()
        {
            // Steps back one page from the first shown rank; this button is enabled only when
            // ListEntries is non-empty and the page starts above rank 1.
            await FetchRankList(RankData.ListEntries[0].Rank - PageSize, oldProperties.RankType, LanguageCode);
        }

        private async void OnDisplayNextRanks()
        {
            // Advances from the first shown rank, so a short page still steps by PageSize before
            // the clamp applies.
            await FetchRankList(RankData.ListEntries[0].Rank + PageSize, oldProperties.RankType, LanguageCode);
        }

        private async void OnDisplayLocalRank()
        {
            // Starts two ranks above the player so the player lands in the middle of five rows.
            // Example: rank 40 shows 38 to 42; rank 1 gives -1, which the clamp turns into 1.
            await FetchRankList(RankData.LocalEntry.Rank - 2, oldProperties.RankType, LanguageCode);
        }

        private void OnPlayerProfileButtonClicked(long id)
        {
            // Forwards the clicked entry's id to the handler set in the properties; nothing
            // happens if none is set.
            oldProperties.OnRankClick?.Invoke(id);
        }
        
        private void OpenFilterByLocale()
        {
            IList<languageType> languageTypes = RankingService.GetAllLanguageTypes();
            // Both arrays are index-aligned with languageTypes, so the index the dialog returns
            // maps back to the same language entry.
            string[] languageNames = new string[languageTypes.Count];
            string[] languageAssetNames = new string[languageTypes.Count];
            // Stays -1 when the current code matches no language in the list.
            int preSelectedLanguageIndex = -1;
            string currentLanguageCode = RankingService.CurrentLanguageCode;
            for (var i = 0; i < languageTypes.Count; i++)
            {
                languageType entry = languageTypes[i];
                string code = entry.languageCode;
                languageNames[i] = Localize.Text(entry.locakey);
                languageAssetNames[i] = entry.assetName;

                if (string.Equals(currentLanguageCode, code, StringComparison.Ordinal))
                {
                    preSelectedLanguageIndex = i;
                }
            }
            
            SelectionDialogProperties properties = new SelectionDialogProperties
            {
                SuccessCallback = OnLanguageSelected,
                ItemIconNames = languageAssetNames,
                ItemTexts = languageNames,
                TitleText = Localize.Text("selectLanguage"),
                preSelectedIndex = preSelectedLanguageIndex
            };
            
            UIService.OpenDialog(new OpenDialogVO(
                new ScreenIdentifier("SelectionDialog", SelectDialogUniqueDialogId),
                properties, DialogPriority.Foreground));
        }

        private void OnLanguageSelected(int languageIndex)
        {
            // The list is read again here, so the index is only right while GetAllLanguageTypes
            // keeps the order it had when the dialog opened.
            IList<languageType> languageTypes = RankingService.GetAllLanguageTypes();
            if (languageIndex < 0 || languageIndex >= languageTypes.Count)
            {
                GGLog.LogWarning($"Language selected for ranking has invalid index {languageIndex}", LogMessageType.Localization);
                return;
            }
            
            languageType languageEntry = languageTypes[languageIndex];
            // Picking the language that is already active does nothing and skips a refetch.
            if (!string.Equals(RankingService.CurrentLanguageCode, languageEntry.languageCode, StringComparison.Ordinal))
            {
                SpriteService.ApplySprite(languageEntry.assetName, ref languageFilterImage, true, null, null);
                // Both codes change before the refetch: the service's code is used for
                // preselection next time, and the local one is sent with requests.
                RankingService.CurrentLanguageCode = languageEntry.languageCode;
                LanguageCode = languageEntry.languageCode;
                FetchAllRanks(oldProperties);
            }
        }

        private void DeactivateLayout()
        {
            for (var i = 0; i < layoutGroups.Length; i++)
            {
                layoutGroups[i].enabled = false;
            }
        }

        private void ActivateLayout()
        {
            for (var i = 0; i < layoutGroups.Length; i++)
            {
                layoutGroups[i].enabled = true;
            }
        }

        private async void OnSearchButtonClicked()
        {
            string playerSearchString = playerSearchInputField.text;
            if (string.IsNullOrEmpty(playerSearchString))
            {
                return;
            }
            
            int startRank;
            // Any input that parses as an integer is taken as a rank and never looked up as a
            // player name.
            if (int.TryParse(playerSearchString, out int searchRank))
            {
                startRank = searchRank;
            }
            else
            {
                // Otherwise the text is looked up as a player name.
                RankingEntryVO playerEntry = await RankingServerRest.FetchRank(playerSearchString, oldProperties.RankType, LanguageCode);
                if (playerEntry == null)
                {
                    OnSearchFailed(oldProperties.SearchErrorMessage);
                    return;
                }
                startRank = playerEntry.Rank;
            }
            // Uses the same two-rank offset as the player button to centre the found rank, and the
            // clamp in FetchRankList handles ranks near either end. Example: searching 250
            // requests ranks 248 to 252.
            await FetchRankList(startRank - 2, oldProperties.RankType, LanguageCode);
        }

        private void OnSearchFailed(string localizedErrorMessage)
        {
            // The error appears as a tooltip at the search input's position, in screen space.
            TooltipService.DropTooltip(localizedErrorMessage, searchInputContainer.transform.position, FarmSpaceType.Screenspace, 0);
        }
    }
    
    /// <summary>
    /// Style values set in the inspector and read by ApplyRowStyle.
    /// </summary>
    [Serializable]
    public class RankStyleConfiguration
    {
        public Sprite PlayerRowImage;
        public Color PlayerRowColor;
        /// <summary>
        /// Indexed by rank minus one; its count decides how many top ranks get their own colour.
        /// </summary>
        public List<Color> FirstRowsColors;
        public Color OddRowColor;
        public Color EvenRowColor;
    }
    
    /// <summary>
    /// Mutable state for one dialog: the local entry, the current page and the total entry count
    /// reported by the server.
    /// </summary>
    public class RankData
    {
        public RankingEntryVO LocalEntry;
        public int TotalEntryCount;
        public List<RankingEntryVO> ListEntries = new List<RankingEntryVO>();
    }
}
