/*
 * Fires one performance measurement trigger, GAME_JOINED unless set otherwise, each time the step
 * is entered; Exit does nothing.
 */
namespace PELSALIA.AoK
{
    public class TrackingPerformanceAction : ATutorialAction
    {
        [UnityEngine.SerializeField] private PerformanceMeasureTriggers performanceTrigger = PerformanceMeasureTriggers.GAME_JOINED;

        protected override void Enter()
        {
            Tracking.TriggerPerformanceMeasurement(performanceTrigger);
        }

        protected override void Exit()
        {
        }
    }
}
