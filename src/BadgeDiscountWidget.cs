/*
 * Shows a discount value and a countdown that refreshes once per second while the stored time is
 * still running. SetActive registers the per-second update only when a running time is stored,
 * whatever isActive is, so SetTime has to come before SetActive for the countdown to start.
 */
using System;
using Core.Localization;
using TMPro;
using UnityEngine;

namespace PELSALIA.AoK
{
	[Serializable]
	public class BadgeDiscountWidget : IUpdate
	{
		[SerializeField] private GameObject container;
		[SerializeField] private TMP_Text   valueText;
		[SerializeField] private TMP_Text   timerText;

		private ProgressTime ProgressTime;

		public void UpdateCall()
		{
			if (ProgressTime != null && !ProgressTime.IsComplete)
			{
				timerText.text = Localize.Duration(ProgressTime.RemainingTime);
			}
		}

		public void SetActive(bool isActive)
		{
			TimeService.RemoveUpdateCall(this, UpdateIntervall.EverySecond);

			if (ProgressTime != null && !ProgressTime.IsComplete)
			{
				TimeService.AddUpdateCall(this, UpdateIntervall.EverySecond);
			}

			if (container != null)
			{
				container.Enable(isActive);
			}
		}

		public void SetTime(ProgressTime progressTime)
		{
			// The time is stored only when a timer label exists, so UpdateCall never writes to a
			// missing label.
			if (timerText != null)
			{
				ProgressTime = progressTime;
			}
		}

		public void SetText(string localizedText)
		{
			if (valueText != null)
			{
				valueText.text = localizedText;
			}
		}
	}
}
