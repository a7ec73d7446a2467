using Core.Localization;
using DG.Tweening;
using TMPro;
using UnityEngine;
using Sirenix.OdinInspector;
using UnityEngine.UI;

using GGLog = PELSALIA.AoK.GGLog;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
	/// <summary>
	/// Properties <see cref="PaymentDialogProperties" /> for the payment dialog.
	/// </summary>
	public class PaymentDialogProperties : IUIProperties
	{
		/// <summary>
		/// A sentinel meaning no characteristic ID is forced, so the offer is chosen dynamically.
		/// </summary>
		public const int kNoCharacteristicIdForced = -1;
		
		public PaymentDialogProperties(bool isInPresentingMode, ResourcesType desiredResource = ResourcesType.None)
		{
			IsInPresentingMode = isInPresentingMode;
			DesiredResource = desiredResource;
			ForceDisplayCharacteristicId = kNoCharacteristicIdForced;
		}

		/// <summary>
		/// Forcing a characteristic ID turns off selection by desired resource, so DesiredResource
		/// is always None here.
		/// </summary>
		public PaymentDialogProperties(bool isInPresentingMode, int characteristicId)
		{
			IsInPresentingMode = isInPresentingMode;
			DesiredResource = ResourcesType.None;
			ForceDisplayCharacteristicId = characteristicId;
		}

		public bool IsInPresentingMode { get; }

		public ResourcesType DesiredResource { get; }

		/// <summary>
		/// When set to any other value than <see cref="kNoCharacteristicIdForced"/>, the provided characteristic ID will be used
		/// instead of the dynamically matching one, ignoring all the other parameters.
		/// <br/>
		/// Only use if you're aware of what you're doing.
		/// </summary>
		public int ForceDisplayCharacteristicId { get; }
	}
}
