/*
 * Animator state behaviours for an advisor quest intro: entering the hide state closes the advisor
 * dialog, while entering the show state opens it from the serialized settings. The dialog's
 * confirm action fires the Step trigger on the animator stored when the state was entered. Leaving
 * the state unhooks that action and forgets the animator.
 */
using Core.Localization;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;
using Localize = Core.Localization.Localize;

namespace PELSALIA.AoK
{
	public class HideQuestIntroAction : StateMachineBehaviour
	{
		public sealed override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			UIService.CloseDialog(ScreenIdentifierType.AdvisorDialogIdentifier);
		}

		public sealed override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}
	}

	public class ShowQuestIntroAction : StateMachineBehaviour
	{
		[SerializeField]
		[LocalizedString]
		[Tooltip("The text ID for the speech bubble header of the advisor")]
		private string headerTextID;
		
		[SerializeField]
		[LocalizedString]
		[Tooltip("The text ID for the speech bubble body of the advisor")]
		private string bodyTextID;
		
		[SerializeField]
		private string characterName;

		[SerializeField]
		[Tooltip("The id of the character we want to display on screen")]
		private int characterID;
		
		[SerializeField]
		[Tooltip("The anchor of the arrow where it is anchored in the canvas")]
		private AnchorPresets anchor;

		[SerializeField]
		[Tooltip("The anchor position of the advisor in the screen space")]
		private Vector2 anchoredPosition;
		
		[SerializeField]
		[Tooltip("The small speech bubble arrow none will show no pointer")]
		private QuestIntroPointerDirectionType pointerDirection;

		[SerializeField]
		[Tooltip("The delay in seconds until the user can interact")]
		private float inputDelay;
		
		[SerializeField]
		[Tooltip("The size of the advisor")]

		private Vector3 size = Vector3.one;
		
		[SerializeField]
		[Tooltip("Has the advisor a header text?")]
		private bool headerTextVisible = true;

		private Animator Animator;

		private AdvisorProperties properties = null;

		public sealed override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			Animator = animator;
			// characterID is looked up in balancing data, and that record's locakey supplies the
			// localized character name.
			characterType characterData = BalancingDataService.GetBalancingData<characterType>(characterID);
			// The header text is left empty when headerTextVisible is false; the body and the
			// character name are always localized.
			properties = new AdvisorProperties
			{
				ConfirmAction = OnQuestIntroClicked,
				Anchor = anchor,
				AnchoredPosition = anchoredPosition,
				Size = size,
				PointerDirection = pointerDirection,
				InputDelay = inputDelay,
				IsContinueTextVisible = true,
				Advisor = new AdvisorTechingVO
				{
					AdvisorPicName = characterName,
					ContentText = Localize.Text(bodyTextID),
					HeaderText = headerTextVisible ? Localize.Text(headerTextID) : string.Empty,
					CharacterName = Localize.Text(characterData.locakey),
				}
			};
			UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.AdvisorDialogIdentifier, properties, DialogPriority.Foreground));

			animator.SetInteger(QuestIntroType.QuestID, -1);
		}

		public sealed override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// Unhooks the confirm handler from the properties object given to the dialog.
			// OnQuestIntroClicked needs the Animator set in OnStateEnter, which is dropped here.
			properties.ConfirmAction = null;
			Animator = null;
		}

		private void OnQuestIntroClicked()
		{
			Animator.SetTrigger(QuestIntroType.Step);
		}
	}
}
