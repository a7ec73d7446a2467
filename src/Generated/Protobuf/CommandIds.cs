/*
 * Command numbers for server actions, split over several enums. Every value is given explicitly,
 * so adding or reordering members changes no number. No number repeats in any of these enums, in
 * keeping with the single CommandCode numbering they follow. A value changed here must still equal
 * the server's code for that command.
 */
namespace PELSALIA.AoK.Generated.Protobuf
{
    // Older command-id enums some server actions still name. They are in no .proto: each value is
    // the CommandCode number of that command (MessageEnums.proto).

    public enum ClientRequestType
    {
        Register = 1,
        Login = 2,
        DeviceConnect = 28,
        GetShiftLevelInfo = 67,
        GetPaymentEntryInfo = 69,
        GetPaymentPackageList = 300,
        OpenTransactionList = 302,
        FinishTransaction = 303,
        MapPlayerSubscription = 307,
        GetOfferCharacteristicsList = 320,
        ResetOfferCharacteristicsCheat = 507,
    }

    public enum ClientMessageType
    {
        /// <summary>
        /// These five values run from 104 to 109 with 105 absent.
        /// </summary>
        SKIP_CONSTRUCTION = 104,
        START_UPGRADE_GOLD = 106,
        START_UPGRADE = 107,
        SKIP_UPGRADE = 108,
        FINISH_UPGRADE = 109,
    }

    public enum MessageTypeV2
    {
        InventoryInfoRequest = 52,
        PendingInventoryInfoRequest = 60,
        PendingInventoryConsumeRequest = 312,
        CheatAddResourceRequest = 500,
        CheatCollectProductRequest = 514,
    }

    public enum CommandType
    {
        CommandBalloonInfoRequest = 330,
        ConsumeBalloonRequest = 331,
        PopBalloonRequest = 332,
        ResetBalloonOfferCheatRequest = 519,
    }

    public enum Command
    {
        TraderInfo = 438,
        UpdateTraderEvent = 439,
    }

    public enum CommandIdType
    {
        FacilityProducingBoost = 251,
    }

    public enum CompositionCommands
    {
        AddOutskirtXpCheatRequest = 503,
    }
}
