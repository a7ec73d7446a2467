/*
 * Sends a request for the server to reset a player's offer characteristics. Instances come only
 * from Send, through the private constructor. The response, errors and lost requests are all
 * ignored, so nothing in this class updates client state after the call.
 */
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
  public class ResetOfferCharacteristicsCheatServerAction : AServerAction<ResetOfferCharacteristicsCheatRequest, ResetOfferCharacteristicsCheatResponse>
  {
    private readonly long playerId;

    private ResetOfferCharacteristicsCheatServerAction(long playerId)
    {
      this.playerId = playerId;
    }

    public override int CommandId
    {
      get { return (int)ClientRequestType.ResetOfferCharacteristicsCheat; }
    }

    public override IMessage CreateRequestMessage()
    {
      return new ResetOfferCharacteristicsCheatRequest
        {
          PlayerId = playerId
        };
    }

    public override void HandleLostRequest()
    {
    }

    protected override void PredictClient()
    {
    }

    protected override void RollbackPrediction()
    {
    }

    protected override void HandleError(ResetOfferCharacteristicsCheatResponse message, StatusCode statusType)
    {
    }

    protected override void HandleResponse(ResetOfferCharacteristicsCheatResponse message)
    {
    }

    /// <summary>
    /// No callbacks can be passed, since the constructor forwards none to the base class.
    /// </summary>
    public static void Send(long playerId)
    {
      NetworkService.Request(new ResetOfferCharacteristicsCheatServerAction(playerId));
    }
  }
}
