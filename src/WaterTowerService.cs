using System;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Reports whether the water tower can be used: on every update of its limited action, and
    /// when the action's reset time has passed.
    /// </summary>
    public static class WaterTowerService
    {
        public static event Action<bool> WaterTowerReady;

        private static readonly DefaultTimer resetTimer;

        static WaterTowerService()
        {
            PlayerService.LimitedActionDataUpdated += OnLimitedActionDataUpdated;
            resetTimer = new DefaultTimer("Water Tower Reset", 0, () => WaterTowerReady.Dispatch(true));
        }

        private static void OnLimitedActionDataUpdated(LimitedActionType type)
        {
            if (type != LimitedActionType.WaterTower)
            {
                return;
            }

            // The timer follows the server's reset time; none left cancels it.
            float remainingTime = PlayerService.GetRemainingTimeToResetLimittedAction(type);
            if (remainingTime > 0)
            {
                resetTimer.UpdateEndTimeStamp(TimeUtil.RealTimeSinceStartup + remainingTime);
            }
            else
            {
                resetTimer.Cancel();
            }

            WaterTowerReady.Dispatch(!PlayerService.IsActionLimitReached(type));
        }
    }
}
