/*
 * Action button for a reached co-op level: clicking opens the level-up dialog marked as a co-op
 * level and then records that level as the last seen co-op level.
 */
namespace PELSALIA.AoK
{
	public class CoopLevelUpButtonElement:AActionButtonElement
	{
		private readonly int level;

		public CoopLevelUpButtonElement(int level)
		{
			this.level = level;
		}

		public override Generated.Balancing.FarmsType FarmsType => Generated.Balancing.FarmsType.None;

		public override ActionButtonType ActionType => ActionButtonType.CoopLevelUp;

		public override bool RemoveOnClick => true;

		public override void OnClick() 
		{

			UIService.OpenDialog(new OpenDialogVO(
				Generated.ScreenIdentifierType.LevelUpDialogIdentifier,
				new LevelUpDialogProperties { NewLevel = level, IsCoopLevel = true }
			));
			CoopService.SetLastSeenCoopLevel(level);
		}

		public override bool IsBasedOnSameData(IActionButtonElement other)
		{
			// The cast is reached only after the action types match, because && skips its right
			// operand when the left is false.
			return (ActionType == other.ActionType) && (level == ((CoopLevelUpButtonElement)other).level);
		}
	}
}
