namespace PELSALIA.AoK
{
    [System.Serializable]
    public class LeagueRankingListController : AEnhancedScrollerController<LeagueRankingCellView, LeagueRankingVO>
    {
        // We overwrite SetAdditionalData for custom things
        protected override void SetAdditionalDataToView (LeagueRankingCellView cellView) { }
    }
}
