/*
 * Adds the market cart to the contract building. The cart is hidden while disabled or while
 * contracts are restricted. It is shown in forward idle on Start, on a later enable, or once
 * contracts become unrestricted. Taps flip an idle cart, and sending contracts starts its forward
 * state.
 */
using PELSALIA.AoK;
using UnityEngine;
using UnityEngine.UI;
using JetBrains.Annotations;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
	public class ContractsBuildingController : AContractBuildingController
	{
		[Header("Market Cart")]
		[SerializeField] private ContractsCartController ContractsCartController;

		/// <summary>
		/// Unity runs the first OnEnable before Start, so this flag stops OnEnable from showing the
		/// cart until Start has run once.
		/// </summary>
		private bool hasStarted;

		protected override void TapBehaviour()
		{
			base.TapBehaviour();
			ContractsCartController.FlipCartIfIdle();
		}

		#region Unity Callbacks

		protected override void OnEnable()
		{
			base.OnEnable();
			// The cart stays hidden until Start, a later enable or the unrestriction event shows it.
			ContractsCartController.Hide();

			if (hasStarted && !FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.Contracts))
			{
				ContractsCartController.Show();
				ContractsCartController.SetState(ContractsCartState.IdleForward);
			}
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			ContractsCartController.Hide();
		}

		protected override void Start()
		{
			base.Start();
			hasStarted = true;

			if (FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.Contracts))
			{
				return;
			}

			ContractsCartController.Show();
			ContractsCartController.SetState(ContractsCartState.IdleForward);
		}

		#endregion

		protected override void OnFeatureRestrictionChanged(RestrictedFeature feature, bool isRestricted)
		{
			base.OnFeatureRestrictionChanged(feature, isRestricted);

			// Only lifting the Contracts restriction shows the cart; any other feature change, or
			// a new restriction, leaves it as it is.
			if (feature != RestrictedFeature.Contracts || isRestricted)
			{
				return;
			}

			ContractsCartController.Show();
			ContractsCartController.SetState(ContractsCartState.IdleForward);
		}

		protected override string GetAssetNameByLevel(int level)
		{
			// The visual level is prefixed with "Market", so visualLevel 3 loads the asset
			// "Market3".
			return "Market" + base.GetAssetNameByLevel(level);
		}

		#region Observers

		protected override void OnStartSend(FarmsType type)
		{
			ContractsCartController.SetState(ContractsCartState.Forward);
		}

		#endregion
	}
}
