/*
 * Renders one coop row in a scrolling list from a CoopData entry: name, level, member count
 * against the limit, a join-policy icon and an alternating darkened background. The coop id is
 * stored on each data bind, so a click on the row reports that id through ItemClickedHanlder,
 * which the list controller assigns.
 */
using PELSALIA.AoK.Generated.Protobuf;
using Core.Localization;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
	public sealed class CoopListCellView : AEnhancedScrollerCellView<CoopData>
	{
		public Action<long> ItemClickedHanlder;

		[SerializeField] private TMP_Text nameTextfield;
		[SerializeField] private TMP_Text memberTextfield;
		[SerializeField] private Image joinPolicyImage;
		[SerializeField] private Image darkenBackgroundImage;
		[SerializeField] private TMP_Text levelText;

		[Header("Join Policy Sprite")]
		[SerializeField] private Sprite openJoinPolicy;
		[SerializeField] private Sprite invitationJoinPolicye;
		[SerializeField] private Sprite closedJoinPolicy;

		[SerializeField] private Button itemClickButton;

		private long coopId;

		#region Unity
		private void Awake()
		{
			itemClickButton.onClick.AddListener(OnItemClicked);
		}
		private void OnDestroy()
		{
			itemClickButton.onClick.RemoveListener(OnItemClicked);
		}
		#endregion

		#region Api
		protected override void ApplyDataEntry(CoopData dataEntry, int index)
		{
			// Replaced on every bind, so a click always reports the entry last applied.
			coopId = dataEntry.Id;

			Color color = darkenBackgroundImage.color;
			// Odd list indices get a fully opaque darkening layer and even ones a transparent
			// layer. Index 3 gives alpha 1 and index 4 gives alpha 0, producing stripes.
			color.a = dataEntry.ListIndex % 2 == 1 ? 1f : 0;
			darkenBackgroundImage.color = color;

			SetJoinPolicyIcon(dataEntry.JoinPolicy);

			nameTextfield.text = dataEntry.Name;
			 
			levelText.text = Localize.Number(dataEntry.Level);

			memberTextfield.text = Localize.Text("value_proportional_value", dataEntry.MemberCount, dataEntry.MemberLimit);
		}
		#endregion

		#region Private
		private void SetJoinPolicyIcon(CoopJoinPolicyType joinPolicy)
		{
			switch (joinPolicy)
			{
				case CoopJoinPolicyType.Joinable:
					joinPolicyImage.sprite = openJoinPolicy;
					break;
				case CoopJoinPolicyType.ByInvitation:
					joinPolicyImage.sprite = invitationJoinPolicye;
					break;
				case CoopJoinPolicyType.Closed:
					joinPolicyImage.sprite = closedJoinPolicy;
					break;
				// Any unlisted policy falls back to the closed icon.
				default:
					joinPolicyImage.sprite = closedJoinPolicy;
					break;
			}
		}

		private void OnItemClicked()
		{
			ItemClickedHanlder.Dispatch(coopId);
		}
		#endregion
	}
}
