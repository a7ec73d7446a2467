/*
 * Sends the game into the iso game state for the main farm through FetchDataState, then ends the
 * action with success.
 */
using PELSALIA.AoK.Generated.Balancing;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace PELSALIA.AoK
{
    [Category("AoK")]
    public class FinishBattleIntroAction : ActionTask
    {
        protected override void OnExecute()
        {
            FetchDataState.GoToIsoGameState(FarmsType.MainFarm);
            EndAction(true);
        }
    }
}
