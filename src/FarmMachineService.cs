/*
 * Keeps the shared choose-fuel flag that controls the fuel context menu section. It also sends the
 * server request that starts a farm machine with an amount of fuel.
 */
using System;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    public static class FarmMachineService
    {
        public static event Action<bool> ChosenFuelFlagChanged;

        private static bool ChooseFuelFlag;

        public static void UseFuelOnFarmMachine(OutskirtsType outskirtsType, ResourcesType resourcesType,
            int resourceAmount)
        {
            // Both callbacks are empty, so the caller gets no result here; the response is handled
            // inside the server action.
            StartFarmMachineServerAction.Send(PlayerService.MyPlayerId,
                outskirtsType,
                resourcesType,
                resourceAmount,
                () => { },
                (code) => { }
                );
        }


        public static void SetChooseFuelFlag(bool chooseFuelActive)
        {
            // Unchanged values return early, so listeners hear only real transitions.
            if (chooseFuelActive == ChooseFuelFlag)
                return;

            ChooseFuelFlag = chooseFuelActive;
            ChosenFuelFlagChanged.Dispatch(chooseFuelActive);
        }


        public static bool GetChooseFuelFlag()
        {
            return ChooseFuelFlag;
        }
    }
}
