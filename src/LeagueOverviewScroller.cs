/*
 * Scroller controller for league overview cells. It keeps the free, gold and premium click
 * handlers given at Init and sets them on each cell view passed to SetAdditionalDataToView, so
 * cells report clicks with an id and a league level.
 */
using System;

using UnityEngine;

using Sirenix.OdinInspector;

namespace PELSALIA.AoK
{
    [Serializable]
    public class LeagueOverviewScroller : AEnhancedScrollerController<LeagueOverviewCellView, LeagueOverviewCellVO>
    {
        private Action<int, int> FreeItemClickHandler;
        private Action<int, int> GoldItemClickHandler;
        private Action<int, int> PremiumItemClickHandler;

        public void Init(Action<int, int> freeItemClickHandler, Action<int, int> goldItemClickHandler, Action<int, int> premiumItemClickHandler)
        {
            // The base Init runs before the handlers are stored. Until this call, the handlers are
            // null.
            Init();

            FreeItemClickHandler = freeItemClickHandler;
            GoldItemClickHandler = goldItemClickHandler;
            PremiumItemClickHandler = premiumItemClickHandler;
        }

        protected override void SetAdditionalDataToView(LeagueOverviewCellView cellView)
        {
            cellView.SetFreeClickedCallback(FreeItemClickHandler);
            cellView.SetGoldClickedCallback(GoldItemClickHandler);
            cellView.SetPremiumClickedCallback(PremiumItemClickHandler);
        }
    }
}
