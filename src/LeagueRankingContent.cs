/*
 * Shows a league's ranking list. On each properties update it resolves the event's balancing type
 * and, unless the last ranking is younger than dataRefreshMinAge, requests a new one for player or
 * coop leagues. LeagueService answers through RankingPropertiesChanged, whose handler inserts
 * headline rows for each reward rank range, alternates row shading between headlines and scrolls
 * so the player's row is in view. Event and help button listeners exist only between Show and
 * Hide.
 */
using PELSALIA.AoK.Generated;
using UnityEngine.Serialization;

namespace PELSALIA.AoK
{
	using TMPro;
	using System;
	using UnityEngine;
	using UnityEngine.UI;
	using Core.Localization;
	using Generated.Balancing;
	

	/// <summary>
	/// League Ranking Content.
	/// Handle all calls for this display instanz such as show data in a scroll list or send a search request for ranking.
	/// </summary>
	public class LeagueRankingContent : ADialogContent<LeagueDialogContentProperties>
	{
		#region inspector data variables

		/// <summary>
		/// Compared with the Age of the last received ranking in seconds; with 0 every properties
		/// update sends a new request.
		/// </summary>
		[SerializeField]
		[FormerlySerializedAs("DataRefreshMinAge")]
		[Tooltip("Time which has to pass before we request a new ranking from sever. (in seconds)")]
		private int dataRefreshMinAge = 0;

		[SerializeField]
		private LeagueRankingListController rankingListController = null;

		[SerializeField]
		private Button helpButton = null;

		[SerializeField]
		[LocalizedString]
		private string helpTextTitleId = null;

		[SerializeField]
		[LocalizedString]
		private string helpTextBodyId = null;
	
		[SerializeField]
		[Header("Blocker")]
		private CoopProjectsBlockController blockController = null;

		#endregion

		#region private data variables
		/// <summary>
		/// Current instance of current PlayerLeagueEvent-Class.
		/// </summary>
		private LeagueEventData currentLeagueEvent = null;
	
		/// <summary>
		/// Current type of current PlayerLeagueEvent-Class.
		/// </summary>
		private farmEventType currentLeagueBalancingData = null;

		/// <summary>
		/// Last ranking received; it throttles requests, and its Ranking list is modified in place
		/// by inserting headline rows.
		/// </summary>
		private LeagueRankingContentProperties rankingProperties = null;

		#endregion

		#region Initialize

		/// <summary>
		/// Initialize table view list controller.
		/// </summary>
		public override void Load()
		{
			this.rankingListController.Init();
		}

		/// <summary>
		/// Subscribe all events.
		/// </summary>
		public override void Show()
		{
			LeagueService.RankingPropertiesChanged += this.OnRankingReceived;
		
			this.helpButton.onClick.AddListener(this.OnHelpClicked);
		}

		public override void Hide ()
		{
			LeagueService.RankingPropertiesChanged -= this.OnRankingReceived;

			blockController.Stop();

			helpButton.onClick.RemoveListener(this.OnHelpClicked);
		}

		public override void Unload() { }
		#endregion

		#region Implementation of ADialogContent

		protected override void PropertiesUpdated(LeagueDialogContentProperties newProperties)
		{
			this.currentLeagueEvent = newProperties.LeagueEventData;
			this.currentLeagueBalancingData = BalancingDataService.GetBalancingData<farmEventType>((int) currentLeagueEvent.Type);
		
			// Throttles requests: when the cached ranking is still fresh, nothing is sent and the
			// list is left as it is.
			if (this.rankingProperties != null && this.rankingProperties.Age < dataRefreshMinAge)
			{
				return;
			}

			switch (currentLeagueBalancingData.type)
			{
				case eventType.playerLeague:
					PlayerLeagueRankingServerAction.Send(this.currentLeagueEvent.Id);
					break;

				case eventType.coopLeague:
					CoopLeagueRankingServerAction.Send(this.currentLeagueEvent.Id);

					// block participation because of missing level - limit request amount
					if (!this.blockController.IsInitialized && !CoopService.IsPlayerAbleToParticipateOnProjects())
					{
						this.blockController.Init();
						this.blockController.Update();
					}

					break;

				case eventType.collectLeague:
					//collect league - do nothing - data arrived with league data
					break;
			}
		}

		#endregion

		#region private method
	
		// Called when ranking data is received from server. Prepare data and set into scroll view.
		private void OnRankingReceived(LeagueRankingContentProperties leagueRankingContentProperties)
		{
			rankingProperties = leagueRankingContentProperties;
			
			int headerAmount = 0;
			
			var eventTypeBalancing = BalancingDataService.GetBalancingData<farmEventType>((int)leagueRankingContentProperties.EventType);
			// LeagueId is 1-based, so league 1 uses difficultyLevel[0]; an id above the level
			// count skips headline insertion and shading.
			if(eventTypeBalancing != null && leagueRankingContentProperties.LeagueId <= eventTypeBalancing.difficultyLevel.Length)
			{
				var difficultyLevel = eventTypeBalancing.difficultyLevel[leagueRankingContentProperties.LeagueId - 1];
				
				// insert header ui elements between ranks
				var insertRankConstant = -1;
				for (var i = 0; i < difficultyLevel.rankingReward.Length; i++)
				{
					var reward = difficultyLevel.rankingReward[i];

					// Tiers are read in order, each range starting one past the previous tier's
					// requiredRank: tiers 1, 3 and 10 give ranges 1, 2–3 and 4–10.
					var startRank = i > 0 ? difficultyLevel.rankingReward[i-1].requiredRank + 1 : 1;
					var rankingReward = new LeagueRankingVO
					{
						IsHeadline = true,
						TopLevelText = reward.requiredRank - startRank == 0 ? Localize.Text("rankings_singleRankX", reward.requiredRank) : Localize.Text("rankings_rangeRanksXToY", startRank, reward.requiredRank),
						PromotionState = reward.promotionType,
						ResourcesIds = new int[reward.resourceReward.Length],
						ResourcesAmounts = new int[reward.resourceReward.Length],
						Position = i,
					};

					for (var j = 0; j < reward.resourceReward.Length; j++)
					{
						var resourceVo = reward.resourceReward[j];
						rankingReward.ResourcesIds[j] = resourceVo.resourceId;
						rankingReward.ResourcesAmounts[j] = resourceVo.amount;
					}

					// Every inserted headline shifts the later rows by one, so with tiers 1, 3 and
					// 10 headlines land at indexes 0, 2 and 5.
					var insertIndex = startRank + insertRankConstant;
					// A range starting beyond the current rows gets its headline appended at the
					// end.
					if(insertIndex >= rankingProperties.Ranking.Count)
					{
						rankingProperties.Ranking.Add(rankingReward);
					} 
					else 
					{
						rankingProperties.Ranking.Insert(insertIndex, rankingReward);	
					}

					insertRankConstant++;
					
					// Counts tiers whose requiredRank is at most the player's rank, used below to
					// offset the player's position by the headlines before it.
					if (reward.requiredRank <= rankingProperties.MyRank)
					{
						headerAmount++;
					}
				}
				
				// set darken state
				var nextIsDarken = true;
				// Rows alternate shading, and each headline restarts the sequence with a darkened
				// row.
				for (var i = 0; i < rankingProperties.Ranking.Count; i++)
				{
					if(rankingProperties.Ranking[i].IsHeadline)
					{
						// reset darken state after each headline
						nextIsDarken = true;
					} else 
					{
						rankingProperties.Ranking[i].IsDarken = nextIsDarken;
						nextIsDarken = !nextIsDarken;	
					}
				}
			}
			
			// calc target index
			int targetIndex;
			// A position under 4 scrolls to the top, one within the last four shows the final
			// seven rows, and otherwise the view starts four rows above: position 10 in 50 rows
			// gives index 6.
			var playerPos = rankingProperties.MyRank - 1 + headerAmount;
			// position at start
			if(playerPos < 4) 
			{
				targetIndex = 0;
			}
			// position at end
			else if(playerPos > rankingProperties.Ranking.Count - 4)
			{
				targetIndex = Mathf.Max(rankingProperties.Ranking.Count - 7, 0);
			}
			// position in between
			else 
			{
				targetIndex = playerPos - 4;
			}
			
			this.rankingListController.SetData(rankingProperties.Ranking, targetIndex);
		}
	
		private void OnHelpClicked()
		{
			// Opens the help text as a confirmation dialog with its confirm button hidden.
			var props = new ConfirmationDialogProperties
			{
				HeaderText = Localize.Text(helpTextTitleId),
				BodyText = Localize.Text(helpTextBodyId),
				BodyTextAlignment = TextAlignmentOptions.Left,
				IsConfirmButtonVisible = false
			};

			UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ConfirmationDialogIdentifier, props, DialogPriority.Foreground));
		}

		#endregion
	}
}
