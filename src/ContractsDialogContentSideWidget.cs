/*
 * Drives the side panel of the contracts dialog. It fills reward and requirement slots, a
 * remaining-time bar, the skip and ad buttons, and a send button that turns grey and fills a mask
 * while a send timer runs. Initialize must run before the send-button methods, because it caches
 * the button image, the full mask width and the localized labels, and registers UpdateCall with
 * TimeService to run every frame. DeactivateSendButtonWithTime stores a timer, and UpdateCall
 * widens the mask as that timer runs down until ActivateSendButton restores the button.
 * SetRemainingTime must come before UpdateTimer, because it stores the timer that UpdateTimer
 * reads.
 */
using System.Collections.Generic;
using Core.Localization;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    [System.Serializable]
	public class ContractsDialogContentSideWidget : IUpdate
    {
		/// <summary>
		/// ShouldShowTimerWidget toggles this holder and dismissContractHolder in opposite
		/// directions, and HideSideWidget turns both off.
		/// </summary>
		[SerializeField] private GameObject fulfillContractHolder = null;
		[SerializeField] private GameObject dismissContractHolder = null;

		// Character Icon
		[SerializeField] private Image characterIcon = null;

		// Reward Quantity
		[SerializeField] private AttributeWidget[] rewardAttributes = null;
		
		// Requirements
		[SerializeField] private AttributeWidget[] requirementAttributes = null;
		/// <summary>
		/// SetRequirements indexes these checkmarks with the same index as requirementAttributes,
		/// so this array needs at least as many entries as there are filled requirement slots.
		/// </summary>
		[SerializeField] private GameObject[] requirementAttributesCheckmark = null;
		
		// Buttons
		[SerializeField] private Button sendButton = null;
		[SerializeField] private Transform sendButtonTransform = null;
		[SerializeField] private Button trashButton = null;
		[SerializeField] private Progressbar remainingTimeBar = null;
		
		// Skip Buttons
		[SerializeField] private RectTransform skipButtonTransform = null;
		[SerializeField] private Button skipButton = null;
		[SerializeField] private Button adButton = null;
		[SerializeField] private TMPro.TextMeshProUGUI skipCostText = null;

		//Send Button variables
		[SerializeField] private RectTransform sendButtonMaskTransform = null;
		[SerializeField] private TMPro.TextMeshProUGUI sendButtonText = null;
		/// <summary>
		/// Both text ids are resolved once in Initialize and held in the two cached strings below.
		/// </summary>
		[SerializeField] [LocalizedString] private string sendTextId = null;
		[SerializeField] [LocalizedString] private string sendingTextId = null;
		private string sendLocalizedText;
		private string sendingLocalizedText;
		[SerializeField] private Sprite greenBtnBackground = null;
		[SerializeField] private Sprite greyBtnBackground = null;
		private Image sendButtonImage;
		private float targetWidth;
		/// <summary>
		/// Captured when the send button is disabled, and written back when it is re-enabled, so
		/// the pressed and highlighted sprites come back.
		/// </summary>
		private SpriteState savedSpriteState;
		
		//Progress Timers
		private ProgressTime progressTimer;
		/// <summary>
		/// While this is non-null, the send button is disabled and UpdateCall animates the mask;
		/// ActivateSendButton clears it.
		/// </summary>
		private ProgressTime sendTimer;
		private float deltaTime;
		/// <summary>
		/// Full width of the send mask, read in Initialize before the mask is collapsed; UpdateCall
		/// grows the mask from 1 up to this width.
		/// </summary>
		private float sendButtonMaskTargetWidth;
		private bool isInitialized;
	    public bool IsSendButtonActive { get; private set; }

		/// <summary>
		/// The Half values are applied when the ad button is shown next to the skip button, and the
		/// Long values when the skip button fills the row alone.
		/// </summary>
		[Header("Skip Button Position Setup")]
		[SerializeField] private Vector2 skipGoldAnchorMaxLongButton;
		[SerializeField] private Vector2 skipGoldOffsetMaxLongButton;
		[SerializeField] private Vector2 skipGoldAnchorMaxHalfButton;
		[SerializeField] private Vector2 skipGoldOffsetMaxHalfButton;
		
		/// <summary>
		/// Undoes DeactivateSendButtonWithTime: it restores sprite swapping and the green
		/// background, clears the timer so UpdateCall stops animating, collapses and hides the
		/// mask, and puts back the normal label.
		/// </summary>
		private void ActivateSendButton()
		{
			IsSendButtonActive = true;
			sendButton.transition = Selectable.Transition.SpriteSwap;
			sendButton.spriteState = savedSpriteState;
			sendButtonImage.sprite = greenBtnBackground;
			sendTimer = null;
			sendButtonMaskTransform.sizeDelta = new Vector2(1, sendButtonMaskTransform.rect.height);
			sendButtonMaskTransform.gameObject.SetActive(false);
			sendButtonText.text = sendLocalizedText;
		}

		public void Initialize()
		{
			// A second call would register with TimeService again and read the target width from
			// the already collapsed mask.
			if (isInitialized)
			{
				return;
			}

			isInitialized = true;
			sendButtonImage = sendButton.image;
			// The width is stored before the mask is shrunk to 1, because that stored width is the
			// animation's end size.
			var maskDimensions = sendButtonMaskTransform.rect;
			sendButtonMaskTargetWidth = maskDimensions.width;
			sendButtonMaskTransform.sizeDelta = new Vector2(1, maskDimensions.height);
			sendLocalizedText = Localize.Text(sendTextId);
			sendingLocalizedText = Localize.Text(sendingTextId);
			IsSendButtonActive = true;
            TimeService.AddUpdateCall(this, UpdateIntervall.EveryUpdate);
		}

		public void SetCharacterIcon(string assetName)
		{
			if (characterIcon != null)
			{
				// The character icon is optional on this widget, so a missing Image reference just
				// skips the sprite.
				SpriteService.ApplySprite(assetName, ref characterIcon);
			}
		}

		/// <summary>
		/// Slots fill in this order: resources first, then xp, then mp. Each positive xp, axp or mp
		/// reward first reserves one slot, and resources take what is left. Example: 5 slots, xp
		/// and mp positive, axp 0 and 4 resources leaves 3 resource slots; indices 0 to 2 hold
		/// resources, 3 holds xp and 4 holds mp, and the fourth resource is not shown.
		/// </summary>
		public void SetRewards(int xpReward, int axpReward, int xpBuffAmount, int mpReward, int mpBuffAmount, List<KeyValuePair<int, int>> resourceRewards, List<KeyValuePair<int, int>> resourceBuffAmounts)
		{
			int rewardAssetLength = rewardAttributes.Length;
			if (xpReward > 0)
			{
				rewardAssetLength--;
			}

			if (axpReward > 0)
			{
				rewardAssetLength--;
			}

			if (mpReward > 0)
			{
				rewardAssetLength--;
			}
			
			int resourcesLength  = Mathf.Min(resourceRewards.Count, rewardAssetLength);

			for (int i = 0; i < resourcesLength; i++)
			{
				var rewardAttribute = rewardAttributes[i];
				// resourceBuffAmounts is read by the same index as resourceRewards, so it must be
				// at least as long as the resources shown.
				rewardAttribute.SetTooltipText(Localize.Text(BalancingDataService.GetBalancingData<resourceType>(resourceRewards[i].Key).descLocakey));
				rewardAttribute.Setup(FarmAssetConfiguration.GetResourceNameFromId(resourceRewards[i].Key), GetValueText(resourceRewards[i].Value, resourceBuffAmounts[i].Value));
			}

			if (xpReward > 0)
			{
				var xpRewardAttribute = rewardAttributes[resourcesLength];
				xpRewardAttribute.SetTooltipText(Localize.Text(BalancingDataService.Constants.xpDescLocakey));
				rewardAttributes[resourcesLength++].Setup("XpIcn", GetValueText(xpReward, xpBuffAmount));
			}

			if (mpReward > 0)
			{
				rewardAttributes[resourcesLength++].Setup("MarketXpIcn", GetValueText(mpReward, mpBuffAmount));
			}

			// Starts from the first slot that was not filled, so slots left over from an earlier,
			// longer contract are hidden.
			HideUnusedSlots(resourcesLength, rewardAttributes);
		}

		/// <summary>
		/// Splits a total into base plus bonus: a total of 120 with a buff of 20 shows the number
		/// 100 followed by the "value_nominal_add" text for 20. A buff of zero or less shows only
		/// the total.
		/// </summary>
		private static string GetValueText(int totalValue, int buffValue)
		{
			if (buffValue > 0)
			{
				return Localize.Number(totalValue - buffValue) + Localize.Text("value_nominal_add", Localize.Number(buffValue));
			}

			return Localize.Number(totalValue);
		}

		/// <summary>
		/// For each requirement it reads the player's inventory, shows current against required,
		/// and picks the positive or negative material. Example: 5 owned with 8 needed gives the
		/// negative material and hides the checkmark. Requirements beyond the slot count are not
		/// shown.
		/// </summary>
		public void SetRequirements(costType[] requirements)
		{
			int requirementsLength = Mathf.Min(requirements.Length, requirementAttributes.Length);

			for (int i = 0; i < requirementsLength; i++)
			{
				var requirementAttribute = requirementAttributes[i];
				// The requirement's resourceId is cast straight to the ResourcesType enum, so both
				// must use the same numbering.
				ResourcesType resourceType = (ResourcesType) requirements[i].resourceId;
				long currentValue = PlayerInventoryService.GetValue(resourceType);
				string valueText = Localize.Text("value_proportional_value", Localize.Number(currentValue), Localize.Number(requirements[i].amount));
				bool enoughResources = currentValue >= requirements[i].amount;
				Material valueColor = enoughResources ? Configurations.FarmAssetConfiguration.PositiveArialMaterial : Configurations.FarmAssetConfiguration.NegativeArialMaterial;
				requirementAttributesCheckmark[i].SetActive(enoughResources);
				requirementAttribute.Setup(resourceType.GetSpriteName(), valueText, valueColor, resourceType.LocalizedDescription());
			}

			// Widgets and checkmarks are hidden from the same index, so each visible checkmark
			// stays paired with its widget.
			HideUnusedSlots(requirementsLength, requirementAttributes);
			HideUnusedSlots(requirementsLength, requirementAttributesCheckmark);
		}

		/// <summary>
		/// Reads progressTimer, so SetRemainingTime must have been called first.
		/// </summary>
		public void UpdateTimer()
		{
			remainingTimeBar.SetProgress(progressTimer.RemainingTime);
		}

		public void UpdateSkipCost(int cost)
		{
			skipCostText.text = Localize.Number(cost);
		}

		/// <summary>
		/// The bar runs from 0 to the contract trash time for the player's current level, so the
		/// timer's RemainingTime is shown on that scale.
		/// </summary>
		public void SetRemainingTime(ProgressTime remainingTime)
		{
			progressTimer = remainingTime;
			remainingTimeBar.minValue = 0;
			remainingTimeBar.maxValue = BalancingDataModel.GetBalancingData<playerlevelType>(PlayerService.MyPlayer.Level).contractTrashTime;
			remainingTimeBar.SetProgress(progressTimer.RemainingTime);
		}

		/// <summary>
		/// The AttributeWidget and GameObject overloads both deactivate every entry from startIndex
		/// to the end; a startIndex at or past Count does nothing.
		/// </summary>
		private static void HideUnusedSlots(int startIndex, IReadOnlyList<AttributeWidget> array)
		{
			for (int i = startIndex; i < array.Count; i++)
			{
				array[i].SetActive(false);
			}
		}

		private static void HideUnusedSlots(int startIndex, IReadOnlyList<GameObject> array)
		{
			for (int i = startIndex; i < array.Count; i++)
			{
				array[i].SetActive(false);
			}
		}

		/// <summary>
		/// Passing true shows the dismiss holder and hides the fulfill holder; passing false does
		/// the opposite.
		/// </summary>
		public void ShouldShowTimerWidget(bool shouldShow)
		{
			fulfillContractHolder.SetActive(!shouldShow);
			dismissContractHolder.SetActive(shouldShow);
		}

		/// <summary>
		/// When ads are allowed, the gold skip button shrinks to half width and the ad button
		/// appears; otherwise the ad button is hidden and the skip button is stretched across the
		/// row.
		/// </summary>
		public void UpdateSkipButtons(bool adAreAllowed)
		{
			if (adAreAllowed)
			{
				skipButtonTransform.anchorMax = skipGoldAnchorMaxHalfButton;
				skipButtonTransform.offsetMax = skipGoldOffsetMaxHalfButton;
				adButton.gameObject.Enable();
			}
			else
			{
				adButton.gameObject.Enable(false);
				skipButtonTransform.anchorMax = skipGoldAnchorMaxLongButton;
				skipButtonTransform.offsetMax = skipGoldOffsetMaxLongButton;
			}
		}

		public void HideSideWidget()
		{
			fulfillContractHolder.SetActive(false);
			dismissContractHolder.SetActive(false);
		}
		
		/// <summary>
		/// A null timer means no send is pending, so the button is enabled right away.
		/// </summary>
		public void DeactivateSendButtonWithTime(ProgressTime progressTime)
		{
			if (progressTime == null)
			{
				ActivateSendButton();
				return;
			}
			
			sendTimer = progressTime;
			IsSendButtonActive = false;
			// The sprite state is saved before the transition is switched off, so
			// ActivateSendButton can restore it.
			savedSpriteState = sendButton.spriteState;
			sendButton.transition = Selectable.Transition.None;
			sendButtonImage.sprite = greyBtnBackground;
			// The mask restarts at width 1 and is shown, so UpdateCall can widen it from empty.
			sendButtonMaskTransform.sizeDelta = new Vector2(1, sendButtonMaskTransform.rect.height);
			sendButtonMaskTransform.gameObject.SetActive(true);
			sendButtonText.text = sendingLocalizedText;
		}

		/// <summary>
		/// The mask width is the elapsed share of the target width. Example: a target of 200 with 4
		/// of 10 seconds left gives 200 - 200*4/10 = 120.
		/// </summary>
		public void UpdateCall()
		{
			if (sendTimer != null)
			{
				float deltaSizeX = sendButtonMaskTargetWidth - (sendButtonMaskTargetWidth * sendTimer.RemainingTime/sendTimer.TotalTime);
				sendButtonMaskTransform.sizeDelta = new Vector2(deltaSizeX, sendButtonMaskTransform.rect.height);
				// Once the timer completes, ActivateSendButton clears sendTimer, so this branch
				// stops running on later frames.
				if (sendTimer.IsComplete)
				{
					ActivateSendButton();
				}
			}
		}

		/// <summary>
		/// UnityEvent.RemoveListener only removes the delegate instance that was added, so each
		/// Remove call needs the same delegate that was passed to Add.
		/// </summary>
		public void AddSendButtonListener(UnityEngine.Events.UnityAction call) { sendButton.onClick.AddListener(call); }
		public void AddTrashButtonListener(UnityEngine.Events.UnityAction call) { trashButton.onClick.AddListener(call); }
		public void AddSkipButtonListener(UnityEngine.Events.UnityAction call) { skipButton.onClick.AddListener(call); }
		public void AddAdSkipButtonListener(UnityEngine.Events.UnityAction call) { adButton.onClick.AddListener(call); }
		public void RemoveSendButtonListener(UnityEngine.Events.UnityAction call) { sendButton.onClick.RemoveListener(call); }
		public void RemoveTrashButtonListener(UnityEngine.Events.UnityAction call) { trashButton.onClick.RemoveListener(call); }
		public void RemoveSkipButtonListener(UnityEngine.Events.UnityAction call) { skipButton.onClick.RemoveListener(call); }
		public void RemoveAdSkipButtonListener(UnityEngine.Events.UnityAction call) { adButton.onClick.RemoveListener(call); }
		public Vector3 GetSendButtonPosition() { return sendButtonTransform.position; }
		public void SetSendButtonVisibility(bool isVisible) { sendButton.gameObject.Enable(isVisible); }
		public void SetTrashButtonVisibility(bool isVisible) { trashButton.gameObject.Enable(isVisible); }
		/// <summary>
		/// Affects only the gold skip button; the ad button's visibility is set by
		/// UpdateSkipButtons.
		/// </summary>
		public void SetSkipButtonsVisibility(bool isVisible) { skipButton.gameObject.Enable(isVisible); }
	}
}
