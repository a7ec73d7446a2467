/*
 * One cost row in the upgrade dialog: resource icon, current amount text and its material,
 * checkmark and an optional previous amount. Each setter skips its change when the object it
 * refers to is missing, except IsActive, which uses containerObject directly.
 */
using System;
using Core.Localization;
using PELSALIA.AoK.Generated.Balancing;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace PELSALIA.AoK
{
	[Serializable]
	public class UpgradeOutskirtRequirementWidget
	{
		[SerializeField] private GameObject containerObject;

		[SerializeField] private Image requirementImage;

		[SerializeField] private GameObject checkmarkObject;

		[SerializeField] private TMP_Text currentAmountText;
		[SerializeField] private TMP_Text previousAmountText;

		[SerializeField] private GameObject previousAmountContainer;

		/// <summary>
		/// Write-only; the dialog sets it to false for rows beyond the cost count.
		/// </summary>
		public bool IsActive
		{
			set => containerObject.Enable(value);
		}

		public void SetRequirementImage(string assetName)
		{
			if (requirementImage != null)
			{
				SpriteService.ApplySprite(assetName, ref requirementImage);
			}
		}

		public void SetRequirementCompleted(bool isCompleted)
		{
			if (checkmarkObject != null)
			{
				checkmarkObject.Enable(isCompleted);
			}
		}

		public void SetCurrentAmount(string text)
		{
			if (currentAmountText != null)
			{
				currentAmountText.text = text;
			}
		}

		public void SetCurrentAmountMaterial(Material material)
		{
			if (currentAmountText != null)
			{
				// Swaps the shared font material, which the dialog uses to mark whether the
				// inventory covers the cost.
				currentAmountText.fontSharedMaterial = material;
			}
		}

		public void SetPreviousAmount(string text)
		{
			if (previousAmountText != null)
			{
				previousAmountText.text = text;
			}
		}

		/// <summary>
		/// The dialog shows it only when the base and buffed amounts differ.
		/// </summary>
		public void ShowPreviousAmount(bool isActive)
		{
			if (previousAmountContainer != null)
			{
				previousAmountContainer.Enable(isActive);
			}
		}
	}
}
