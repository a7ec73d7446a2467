/*
 * Carries one offer and its index to the growth payment dialog content; both are set once in the
 * constructor and never change, and the offer is annotated as never null.
 */
using Core.Localization;
using DG.Tweening;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using Sirenix.OdinInspector;
using UnityEngine.UI;

using GGLog = PELSALIA.AoK.GGLog;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
	/// <summary>
	/// Properties <see cref="PaymentDialogContentProperties" /> for  <see cref="PaymentDialogGrowthContent" />.
	/// </summary>
	public class PaymentDialogContentProperties : IUIProperties
	{
		public PaymentDialogContentProperties([NotNull] PaymentOffer currentOffer, int offerIndex)
		{
			this.CurrentOffer = currentOffer;
			this.OfferIndex = offerIndex;
		}

		[NotNull]
		public PaymentOffer CurrentOffer { get; }

		public int OfferIndex { get; }
	}
}
