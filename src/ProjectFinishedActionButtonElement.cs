/*
 * Action button for a finished project: a click opens a confirmation dialog with the given title
 * and body texts, no cancel button and a single confirm button. Two such buttons count as the same
 * data when both texts are equal.
 */
namespace PELSALIA.AoK
{
	public class ProjectFinishedActionButtonElement : AActionButtonElement
	{
		private readonly string titleText;
		private readonly string bodyText;

		#region Constructors

		public ProjectFinishedActionButtonElement(string titleText, string bodyText)
		{
			this.titleText = titleText;
			this.bodyText = bodyText;
		}

		#endregion

		#region IActionButtonElement

		public override ActionButtonType ActionType => ActionButtonType.ProjectFinished;

		public override bool RemoveOnClick => true;

		public override Generated.Balancing.FarmsType FarmsType => Generated.Balancing.FarmsType.None;

		public override void OnClick()
		{
			// The texts are passed on as given, while the confirm button gets the localization id
			// "hooray".
			var data = new ConfirmationDialogProperties
			{
				IsCancelButtonVisible = false,
				HeaderText = titleText,
				BodyText = bodyText,
				ConfirmButtonTextId = "hooray"
			};

			UIService.OpenDialog(new OpenDialogVO(Generated.ScreenIdentifierType.ConfirmationDialogIdentifier, data));
		}

		public override bool IsBasedOnSameData(IActionButtonElement other)
		{
			// Checking the type first keeps the cast below from failing on a different button
			// type.
			if (ActionType != other.ActionType)
			{
				return false;
			}

			ProjectFinishedActionButtonElement finishedProjectActionButtonElement = (ProjectFinishedActionButtonElement)other;
			// String == compares by value, so separately built but equal texts still match.
			return titleText == finishedProjectActionButtonElement.titleText && bodyText == finishedProjectActionButtonElement.bodyText;
		}
		#endregion
	}
}
