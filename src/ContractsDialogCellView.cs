/*
 * Shows one row of contract slots in a scroller, with one select widget per slot index, and
 * reports clicks and unlock taps to its owner through two callbacks. Start gives each widget its
 * index, subscribes to its clicks, caches its tooltip position and localizes the lock text;
 * OnDestroy removes the subscriptions. ApplyDataEntry draws the widget at the given index in one
 * of three ways: hidden, a waiting background, or rewards with a character icon. A click on a
 * locked slot shows a tooltip instead of raising ItemClicked.
 */
using System;
using Core.Localization;
using PELSALIA.AoK.Generated;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
	public class ContractsDialogCellView : AEnhancedScrollerCellView<ContractsDialogItemVO>
	{
		[SerializeField]
		ContractSelectWidget[] selectItems = default;
		[SerializeField, LocalizedString]
		string lockTextId;
		
		[Header("UnlockAvailableIndicator")]
		[SerializeField]
		GameObject unlockAvailableIndicator = default;
		[SerializeField]
		RectTransform unlockAvailableIndicatorTransform = default;
		[SerializeField]
		Button unlockAvailableIndicatorButton = default;
		
		public Action<ContractsDialogItemVO> ItemClicked;
		public Action UnlockButtonClicked;

		Vector3[] tooltipPositions;

		/// <summary>
		/// Static, so every instance of this cell view shares it, and each Start overwrites it with
		/// the same localized text.
		/// </summary>
		static string lockText;

		protected void Start()
		{
			// Positions are read once here, and OnCellClicked uses these cached values rather than
			// reading them again on each click.
			tooltipPositions = new Vector3[selectItems.Length];
			for (int i = 0; i < selectItems.Length; i++)
			{
				selectItems[i].Setup(i);
				selectItems[i].ItemClicked += OnCellClicked;
				tooltipPositions[i] = selectItems[i].GetTooltipPosition();
			}

			lockText = Localize.Text(lockTextId);
			
			unlockAvailableIndicatorButton.onClick.AddListener(OnUnlockButtonClicked);
		}

		protected void OnDestroy()
		{
			unlockAvailableIndicatorButton.onClick.RemoveListener(OnUnlockButtonClicked);
			for (int i = 0; i < selectItems.Length; i++)
			{
				selectItems[i].ItemClicked -= OnCellClicked;
			}
		}

		protected override void ApplyDataEntry(ContractsDialogItemVO dataEntry, int index)
		{
			// The index picks the widget directly, so it must lie within selectItems.
			var item = selectItems[index];
			if (dataEntry == null)
			{
				item.SetActive(false);
				return;
			}

			item.SetActive(true);
			if (dataEntry.Locked)
			{
				// Locked slots show only the waiting background and the selection, with no rewards
				// or icon.
				item.SetWaitingBackground(true, true);
				item.SetSelection(dataEntry.IsSelected);
				return;
			}

			if (dataEntry.Requirements == null)
			{
				item.SetWaitingBackground(true);
				item.SetSelection(dataEntry.IsSelected);
				return;
			}
			
			// Resource id 1 goes to the first reward. The first other positive id goes to the
			// second reward and ends the loop. If id 1 is the last entry, XP fills the second
			// reward; adventure XP, when positive, then overwrites it. For example,
			// [(1,50),(7,10)] gives first reward 50 and second reward resource 7 with 10. [(1,50)]
			// with XpTotalReward 20 gives second reward XpIcn with 20.
			int count = dataEntry.ResourceTotalRewards.Count;
			for (int i = 0; i < count; i++)
			{
				var kvReward = dataEntry.ResourceTotalRewards[i];
				var resourceId = kvReward.Key;
				var reward = kvReward.Value;
				if (resourceId == 1)
				{
					item.SetFirstReward(FarmAssetConfiguration.GetResourceNameFromId(resourceId), reward);
					if (i == (count - 1))
					{
						if (dataEntry.XpTotalReward > 0)
						{
							item.SetSecondReward("XpIcn", dataEntry.XpTotalReward);
						}
						if (dataEntry.AXpTotalReward > 0)
						{
							item.SetSecondReward("XpAdventureIcn", dataEntry.AXpTotalReward);
						}
						break;
					}
					continue;
				}
				
				if (resourceId > 0)
				{
					item.SetSecondReward(FarmAssetConfiguration.GetResourceNameFromId(resourceId), reward);
					break;
				}
				
			}

			item.SetCharacterIcon(dataEntry.SmallCharacterIcon);
			item.SetCompleted(dataEntry.IsCompleted);
			item.SetWaitingBackground(false);
			item.SetSelection(dataEntry.IsSelected);
		}

		void OnCellClicked(int index)
		{
			if (oldDataSet[index].Locked)
			{
				// Locked slots never raise ItemClicked.
				TooltipService.DropTooltip(lockText, tooltipPositions[index], FarmSpaceType.Screenspace);
				return;
			}
			
			ItemClicked.Dispatch(oldDataSet[index]);
		}
		
		void OnUnlockButtonClicked()
		{
			UnlockButtonClicked.Dispatch();
		}

		public void MoveUnlockIndicator(int index)
		{
			// Any index outside the widgets, such as -1, hides the indicator.
			if (index > -1 && index < selectItems.Length)
			{
				var pos = selectItems[index].GetUnlockablePosition();
				// Places the indicator 75 units below the widget's unlockable position.
				pos.y -= 75f;
				unlockAvailableIndicatorTransform.anchoredPosition = pos;
				unlockAvailableIndicator.SetActive(true);
			}
			else
			{
				unlockAvailableIndicator.SetActive(false);
			}
		}
	}
}
