/*
 * Selectable widget for one trader offer. It shows the offer's texts and icons, reports buy clicks
 * by item index through BuyClicked, and shows a tooltip while the info button is hovered. Setup
 * binds the buy button and the info button. The setter methods fill in the view, and SetBuyable
 * switches between the buy button and a checkmark.
 */
using System;
using Core.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
	[Serializable]
	public class TraderSelectWidget : ASelectItemWidget
	{
		[SerializeField] 
		private TMP_Text discountText;

		[SerializeField] 
		private TMP_Text newPriceText;

		[SerializeField] 
		private TMP_Text oldPriceText;

		[SerializeField] 
		private TMP_Text amountText;

		[SerializeField] 
		private Image checkmarkImage;

		[SerializeField] 
		private Image rewardImage;

		[SerializeField] 
		private Image costImage;

		[SerializeField] 
		private Button buyButton;
		
		[SerializeField]
		private InfoButton infoButton;

		private string tooltipText;
		
		public Action<int> BuyClicked;

		public override void Setup(int index)
		{
			base.Setup(index);

			// Removing each handler before adding it keeps repeated Setup calls on the same widget
			// from stacking duplicate click handlers. The tooltip listeners are handled the same
			// way.
			buyButton.onClick.RemoveListener(OnBuyButtonClicked);
			buyButton.onClick.AddListener(OnBuyButtonClicked);

			RemoveTooltipButtonListeners();
			AddTooltipButtonListeners();
		}

		protected override void SetSelectedView()
		{
		}

		protected override void SetUnselectedView()
		{
		}

		/// <summary>
		/// Each text setter skips a label that is not assigned and passes the value through
		/// Localize.Text.
		/// </summary>
		public void SetAmountText(string value)
		{
			if (amountText != null)
			{
				amountText.text = Localize.Text(value);
			}
		}

		public void SetDiscountText(string value)
		{
			if (discountText != null)
			{
				// Here the value is passed as the argument of the value_percentage text rather
				// than on its own.
				discountText.text = Localize.Text("value_percentage", value);
			}
		}

		public void SetNewPriceText(string value)
		{
			if (newPriceText != null)
			{
				newPriceText.text = Localize.Text(value);
			}
		}

		public void SetOldPriceText(string value)
		{
			if (oldPriceText != null)
			{
				oldPriceText.text = Localize.Text(value);
			}
		}

		public void SetTooltipText(string value)
		{
			// The text is only stored here; it is shown later, when the tooltip opens.
			tooltipText = value;
		}

		public void SetRewardImage(string value)
		{
			if (rewardImage != null)
			{
				SpriteService.ApplySprite(value, ref rewardImage);
			}
		}

		public void SetCostImage(string value)
		{
			if (costImage != null)
			{
				SpriteService.ApplySprite(value, ref costImage);
			}
		}

		/// <summary>
		/// Sets the two objects to opposite states; for example, false hides the buy button and
		/// shows the checkmark.
		/// </summary>
		public void SetBuyable(bool value)
		{
			if (buyButton != null)
			{
				buyButton.gameObject.Enable(value);
			}

			if (checkmarkImage != null)
			{
				checkmarkImage.gameObject.Enable(!value);
			}
		}

		/// <summary>
		/// These are public, so callers can bind or unbind the info button outside Setup.
		/// </summary>
		public void AddTooltipButtonListeners()
		{
			infoButton.Enter += OnTooltipEnter;
			infoButton.Exit += OnTooltipExit;
		}

		public void RemoveTooltipButtonListeners()
		{
			infoButton.Enter -= OnTooltipEnter;
			infoButton.Exit -= OnTooltipExit;
		}



		private void OnBuyButtonClicked()
		{
			// Reports this widget's Index, so listeners identify the offer by its position.
			BuyClicked.Dispatch(Index);
		}

		private void OnTooltipEnter()
		{
			// The info box is placed at the reward image's position, using the service's top-right
			// offset.
			TooltipService.ShowInfoBox(tooltipText, rewardImage.transform.position, TooltipService.TopRightInfoBoxOffset, 500f);
		}

		private static void OnTooltipExit()
		{
			TooltipService.HideInfoBox(1f);
		}
	}
}
