/*
 * Carries the server account data and the three outcome callbacks that the choose-account dialog
 * reads.
 */
using System;

namespace PELSALIA.AoK
{
    public class ChooseAccountDialogProperies : IUIProperties
    {
        public Generated.Protobuf.ConnectedPlayerParam connectedPlayer;
        public Action DeviceAccountSelected;
        public Action ServerAccountSelected;
        public Action UserCanceled;
    }
}
