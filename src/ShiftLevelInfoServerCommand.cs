/*
 * Fetches the player's shift level and its remaining seconds and stores both in
 * FarmPaymentService. OfferCharacteristicsServerAction sends this command while
 * FarmPaymentService.ShiftLevel is -1. It reads the stored value in its success callback and
 * supplies a fallback in its failure callback.
 */
using System;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;
using UnityEngine;

namespace PELSALIA.AoK
{
  public class ShiftLevelInfoServerCommand : AServerAction<ShiftLevelInfoRequest, ShiftLevelInfoResponse>
  {
    private readonly long playerId;

    private ShiftLevelInfoServerCommand(Action successCallback, Action<StatusCode> failureCallback)
      : base(successCallback, failureCallback)
    {
      RetryOnReconnect = true;
      ShowGeneralErrorDialog = false;
      // The player id is captured at construction, so the request carries the id that was current
      // when Send was called.
      playerId = PlayerService.MyPlayerId;
    }

    public override int CommandId
    {
      get
      {
        return (int)ClientRequestType.GetShiftLevelInfo;
      }
    }

    protected override void PredictClient()
    {
    }

    protected override void RollbackPrediction()
    {
    }

    public override void HandleLostRequest()
    {
    }

    public override IMessage CreateRequestMessage()
    {
      return new ShiftLevelInfoRequest
      {
        PlayerId = playerId,
      };
    }

    protected override void HandleResponse(ShiftLevelInfoResponse message)
    {
      FarmPaymentService.SetShiftLevel(message.ShiftLevel, message.RemainingSeconds);
    }

    /// <summary>
    /// Nothing is stored on error; any fallback is left to the failure callback passed to Send.
    /// </summary>
    protected override void HandleError(ShiftLevelInfoResponse message, StatusCode statusType)
    {
    }

    public static void Send(Action successCallback = null, Action<StatusCode> failureCallback = null)
    {
      NetworkService.Request(new ShiftLevelInfoServerCommand(successCallback, failureCallback));
    }
  }
}
