/*
 * Fetches the player's offer characteristics and hands them, together with a shift level, to
 * FarmPaymentService. When the stored shift level is -1, it first sends
 * ShiftLevelInfoServerCommand and applies the characteristics in that command's callbacks. On
 * failure, a fallback level of 1 is used. Error responses follow the same sequence but apply empty
 * characteristics instead.
 */
using System;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
  public sealed class OfferCharacteristicsServerAction : AServerAction<OfferCharacteristicsListRequest, OfferCharacteristicsListResponse>
  {
    private readonly long playerId;
    /// <summary>
    /// Shift level used when the shift level request fails; it is both stored in FarmPaymentService
    /// and applied to this response.
    /// </summary>
    private const int kFakeShiftLevel = 1;

    public OfferCharacteristicsServerAction()
    {
    }

    private OfferCharacteristicsServerAction(long playerId, Action successCallback, Action<StatusCode> failureCallback)
      : base(successCallback, failureCallback)
    {
      this.playerId = playerId;
      // With the general error dialog off, failures surface only through HandleError and the
      // callbacks given to Send.
      ShowGeneralErrorDialog = false;
    }

    public override int CommandId
    {
      get
      {
        return (int)ClientRequestType.GetOfferCharacteristicsList;
      }
    }

    protected override void PredictClient()
    {
    }

    protected override void RollbackPrediction()
    {
    }

    public override IMessage CreateRequestMessage()
    {
      return new OfferCharacteristicsListRequest
      {
        PlayerId = playerId
      };
    }

    protected override void HandleResponse(OfferCharacteristicsListResponse message)
    {
      // While ShiftLevel is -1, the characteristics wait for a shift level request. The success
      // callback then reads FarmPaymentService.ShiftLevel, which
      // ShiftLevelInfoServerCommand.HandleResponse sets.
      if (FarmPaymentService.ShiftLevel == -1)
      {
        ShiftLevelInfoServerCommand.Send(()=>
        {
          SetOfferCharacteristics(message, FarmPaymentService.ShiftLevel);
        }, (StatusCode statusCode)=>
        {
          // 600 goes in the argument where ShiftLevelInfoServerCommand passes the server's
          // RemainingSeconds.
          FarmPaymentService.SetShiftLevel(kFakeShiftLevel, 600);
          SetOfferCharacteristics(message, kFakeShiftLevel);
        });
      }
      else
      {
        SetOfferCharacteristics(message, FarmPaymentService.ShiftLevel);
      }
    }

    protected override void HandleError(OfferCharacteristicsListResponse message, StatusCode statusType)
    {
      if (FarmPaymentService.ShiftLevel == -1)
      {
        ShiftLevelInfoServerCommand.Send(SetNullCharacteristics,(StatusCode statusCode)=>
        {
          FarmPaymentService.SetShiftLevel(kFakeShiftLevel, 600);
          SetNullCharacteristics();
        });
      }
      else
      {
        SetNullCharacteristics();
      }
    }

    private static void SetOfferCharacteristics(OfferCharacteristicsListResponse message, int shiftLevel)
    {
      FarmPaymentService.CreateOffersFromMessage(message.OfferHead,
                                                 message.OfferBody,
                                                 message.OfferDuration,
                                                 message.NextOffeBody,
                                                 message.NextOfferDuration,
                                                 shiftLevel);
    }

    private static void SetNullCharacteristics()
    {
      FarmPaymentService.SetEmptyCharacteristics();
    }

    public override void HandleLostRequest()
    {
      // A lost request is reported to the caller as a failure with StatusCode.Undefined, and no
      // characteristics are set.
      FailureCallback.Dispatch(StatusCode.Undefined);
    }

    public static void Send(long playerId, Action successCallback = null, Action<StatusCode> failureCallback = null)
    {
      NetworkService.Request(new OfferCharacteristicsServerAction(playerId, successCallback, failureCallback));
    }
  }
}
