/*
 * Sends a command-501 request that asks the server to add a number of buildings of a given type
 * and stage to a player's storage. The client changes nothing before the reply, and the error and
 * lost-request hooks are empty, so local storage changes only when a success response arrives.
 */
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
  /// <summary>
  /// Instances can only be built through Send, since the constructor is private; the four fields
  /// keep the values until CreateRequestMessage copies them into the protobuf request.
  /// </summary>
  public class AddBuildingCheatServerAction : AServerAction<AddBuildingCheatRequest, AddBuildingCheatResponse>
  {
    private readonly long playerId;
    private readonly int typeId;
    private readonly int stage;
    private readonly int amount;

    private AddBuildingCheatServerAction(long playerId, int typeId, int stage, int amount)
    {
      this.playerId = playerId;
      this.typeId = typeId;
      this.stage = stage;
      this.amount = amount;
    }

    public override int CommandId => 501;

    public override IMessage CreateRequestMessage()
    {
      return new AddBuildingCheatRequest()
      {
        PlayerId = this.playerId,
        TypeId = this.typeId,
        Stage = this.stage,
        Amount = this.amount,
      };
    }

    protected override void PredictClient()
    {
    }

    protected override void RollbackPrediction()
    {
    }

    protected override void HandleError(AddBuildingCheatResponse message, StatusCode statusType)
    {
    }

    /// <summary>
    /// Uses the type, stage and amount from the response rather than the values stored here, so
    /// local storage follows what the server reports.
    /// </summary>
    protected override void HandleResponse(AddBuildingCheatResponse message)
    {
      BuildingStorageService.AddBuildingToStorage(message.TypeId, message.Stage, message.Amount);
    }

    public override void HandleLostRequest()
    {
    }
    
    /// <summary>
    /// Wraps the arguments in a new action and passes it to NetworkService.Request with the flag
    /// set to false.
    /// </summary>
    public static void Send(long playerId, int typeId, int stage, int amount)
    {
      NetworkService.Request(new AddBuildingCheatServerAction(playerId, typeId, stage, amount), false);
    }
  }
}
