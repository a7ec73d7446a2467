/*
 * Sends log records to a remote endpoint over HTTP. Initialize registers Send as the callback with
 * GGLog and switches on its Unity log forwarding. After that, each record handed to Send gets the
 * CDN, locale, player, network and tracking values added. A coroutine on CoroutineHelper then
 * posts its form and disposes of the request when done, without reading the response.
 */
using System.Collections;
using Core.Commons.Util;
using UnityEngine;

namespace PELSALIA.AoK
{
  public static class ExtLogMessageService
    {
        private const string SplunkURL = "https://logging.example";

        /// <summary>
        /// Set from outside; while it is null, AddLogValue sends it as an empty string.
        /// </summary>
        public static string TrackingId;

        public static IPromise Initialize()
        {
            Promise returnPromise = new Promise();
            LoadingService.SetCurrentState(InitializationStep.ExtLogging);
            GGLog.SplunkConnect(Send);
            GGLog.ActivateUnitySplunkLog();
            returnPromise.Resolve();
            return returnPromise;
        }

        private static void Send(AExtLogVO extLogVO)
        {
            AddModelValus(extLogVO);
            CoroutineHelper.Instance.StartCoroutine(SendToServer(extLogVO));
        }

        private static IEnumerator SendToServer(AExtLogVO extLogVO)
        {
            WWW request = new WWW(SplunkURL, extLogVO.LogData);
            yield return request;

            request.Dispose();
        }

        private static void AddModelValus(AExtLogVO extLogVO)
        {
            extLogVO.AddLogValue("cdn", AssetBundleService.GetDownloadURL());
            extLogVO.AddLogValue("countrCode", LocaleModel.CurrentCountryCode);
            extLogVO.AddLogValue("playerId", PlayerModel.MyPlayerId.ToString());
            extLogVO.AddLogValue("networkId", EnvironmentModel.InstanceId.ToString());
            extLogVO.AddLogValue("trackingId", TrackingId);
        }
    }
}
