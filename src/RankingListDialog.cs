/*
 * Runs a tabbed ranking dialog in which each tab shows one rank type. On show and on every tab
 * switch, UpdateTabContent pairs the serialized RankConfiguration at the tab's index with the
 * static provider for its rank type. It then pushes the result to the content widget. The coop tab
 * is greyed out or hidden according to FeatureRestrictionService, and this is rechecked whenever
 * the service reports a change while the dialog is shown.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Core.Localization;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
	public class RankingListDialog : ADialogView<RankingListDialogProperties>
	{
		/// <summary>
		/// Filled lazily by GetTabSetup. UpdateTabRestriction reads it, so the tab setup must
		/// already be built before DialogShow.
		/// </summary>
		private TabSetupVO[] TabVOs;
		private const int CoopTabIndex = 1;
		
		[Serializable]
		private class RankConfiguration
		{ 
			public RankType RankType;
			public Sprite ScoreIcon;
			public Sprite LocalRankIcon;
			[LocalizedString]
			public string SearchErrorTextId;
		}
		
		private class RankDataProvider
		{
			public Func<long, int, int> GetLevelFromExperience;
			public Func<string> GetLocalName;
			public Action<long> OnRankClick;
		}
		
		/// <summary>
		/// Indexed by tab index, so the entries must follow the order of the tabs.
		/// </summary>
		[SerializeField, Tooltip("This has to match with the Contents tab configuration")]
		private RankConfiguration[] RankConfigurations;

		/// <summary>
		/// Maps each rank type to its data provider. A rank type missing here makes the dictionary
		/// indexer in UpdateTabContent throw. Coop ranks have no click handler, and the coop name
		/// is null when CoopService.MyCoop is null.
		/// </summary>
		private static readonly Dictionary<RankType, RankDataProvider> RankDataProviderByRankType = new Dictionary<RankType, RankDataProvider>()
		{
				{RankType.PlayerExperience, new RankDataProvider()
				{
						GetLevelFromExperience = PlayerService.GetPlayerLevel,
						GetLocalName = () => PlayerService.MyPlayer.PlayerName,
						OnRankClick = OpenPlayerProfileDialog
				}},
				{RankType.CoopExperience, new RankDataProvider()
				{
						GetLevelFromExperience = CoopService.GetLevel,
						GetLocalName = () => CoopService.MyCoop?.Name,
						OnRankClick = null
				}}
		};
		
		/// <summary>
		/// Any properties passed in are ignored, because the content is built from the serialized
		/// configurations.
		/// </summary>
		public override void SetNewProperties(IUIProperties newProperties)
		{ }

		
		// Managing View
		protected override void DialogShow()
		{
			UpdateTabContent(frame.Tabs.CurrentTab);
			contentWidget.ShowCurrentContent();
			// The restriction is applied on every show and then kept current through the event
			// until DialogHide unsubscribes.
			UpdateTabRestriction(CoopTabIndex, RestrictedFeature.Cooperative);
			FeatureRestrictionService.FeatureRestrictionChanged += OnFeatureRestrictionChanged;
		}

		protected override void DialogHide()
		{
			base.DialogHide();
			FeatureRestrictionService.FeatureRestrictionChanged -= OnFeatureRestrictionChanged;
		}

		protected override TabSetupVO[] GetTabSetup()
		{
			// The base setup is built once and the same array is returned afterwards, so changes
			// made by UpdateTabRestriction persist.
			return TabVOs ?? (TabVOs = base.GetTabSetup());
		}
		
		protected override void OnTabSelected(int tabIndex)
		{
			base.OnTabSelected(tabIndex);

			UpdateTabContent(tabIndex);
		}

		private static void OpenPlayerProfileDialog(long playerId)
		{
			UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.PlayerProfileDialogIdentifier, new PlayerProfileDialogProperties(playerId)));
		}

		private void UpdateTabRestriction(int tabIndex, RestrictedFeature feature)
		{
			var tab = TabVOs[tabIndex];

			if (FeatureRestrictionService.IsFeatureRestricted(feature))
			{
				int restrictionLevel = FeatureRestrictionService.GetRestrictionLevel(feature);
				tab.IsInactive = true;
				tab.IsInactiveText = Localize.Text("floatingText_levelCap", restrictionLevel);
				// A restriction level of exactly 9999 hides the tab. Any other level only greys it
				// out and puts the level in the text.
				tab.IsHidden = restrictionLevel == 9999;
			} 
			else 
			{
				tab.IsInactive = false;
				tab.IsInactiveText = null;
				tab.IsHidden = false;
			}
			// Changes to the cached tab take effect only through this call.
			frame.Tabs.UpdateTab(tab);
		}

		private void UpdateTabContent(int tabIndex)
		{
			var rankConfiguration = RankConfigurations[tabIndex];
			var rankType = rankConfiguration.RankType;
			
			var rankDataProvider = RankDataProviderByRankType[rankType];

			// The language filter is offered only for player experience. LocalName is read once
			// here, so it reflects the name at the moment the tab is shown or selected.
			var properties = new RankingListContentProperties()
			{
					IsLanguageFilterAvailable = rankType == RankType.PlayerExperience,
					GetLevelFromExperience = rankDataProvider.GetLevelFromExperience,
					LocalRankIcon = rankConfiguration.LocalRankIcon,
					LocalName = rankDataProvider.GetLocalName(),
					OnRankClick = rankDataProvider.OnRankClick,
					RankType = rankConfiguration.RankType,
					ScoreIcon = rankConfiguration.ScoreIcon,
					SearchErrorMessage = Localize.Text(rankConfiguration.SearchErrorTextId),
			};

			contentWidget.UpdateProperties(properties);
		}
		
		private void OnFeatureRestrictionChanged(RestrictedFeature restrictedFeature, bool isRestricted)
		{
			// Only the coop feature has a tab. The isRestricted flag is unused because
			// UpdateTabRestriction queries the service again.
			if (restrictedFeature == RestrictedFeature.Cooperative)
			{
				UpdateTabRestriction(CoopTabIndex, restrictedFeature);
			}
		}
	}
}
