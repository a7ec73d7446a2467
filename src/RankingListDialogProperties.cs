
/*
 * Declares an empty properties type that implements IUIProperties for the ranking list dialog.
 */
namespace PELSALIA.AoK
{
    public class RankingListDialogProperties : IUIProperties
    {
    }
}
