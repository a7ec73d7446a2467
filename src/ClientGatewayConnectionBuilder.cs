/*
 * Fluent builder that sends one GET request to the client gateway and reports the result through
 * up to three optional callbacks. The URL is fixed at construction from the configured format,
 * filled with the game id, the build number and the platform as an integer. The Set methods only
 * store a callback and return the builder for chaining. Build returns a coroutine, and the request
 * is sent only when that coroutine is run.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace PELSALIA.AoK
{
    public class ClientGatewayConnectionBuilder
    {
        private readonly string url;
        
        private Action<string> OnNetworkErrorAction;
        private Action<long, string> OnServerErrorAction;
        private Action<ServerStatusEnum> OnResponseAction;

        public ClientGatewayConnectionBuilder()
        {
            url = string.Format(Configurations.GameRuntimeConfiguration.ClientGatewayUrl,
                EnvironmentModel.GameId, EnvironmentModel.GameVersion.Build, (int) DeviceInfoModel.GetPlatformType());
        }

        public ClientGatewayConnectionBuilder SetOnNetworkError(Action<string> onNetworkErrorAction)
        {
            OnNetworkErrorAction = onNetworkErrorAction;
            return this;
        }

        public ClientGatewayConnectionBuilder SetOnServerError(Action<long, string> onServerErrorAction)
        {
            OnServerErrorAction = onServerErrorAction;
            return this;
        }

        public ClientGatewayConnectionBuilder SetOnResponse(Action<ServerStatusEnum> onResponseAction)
        {
            OnResponseAction = onResponseAction;
            return this;
        }

        public IEnumerator Build()
        {
            // With no callback attached there is nothing to report to, so the request is never
            // sent.
            if (OnNetworkErrorAction == null && OnResponseAction == null && OnServerErrorAction == null)
            {
                GGLog.LogWarning("Ignoring request done to ClientGateWay without any callback attached", LogMessageType.Network);
                yield break;
            }
            
            using (var request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();
                
                // A network error skips the other handlers only when a network handler exists.
                // Without one, the code falls through and parses the error response text like any
                // other reply.
                if (request.isNetworkError && OnNetworkErrorAction != null)
                {
                    OnNetworkErrorAction(request.error);
                }
                else
                {
                    if(OnResponseAction != null)
                    {
                        var asText = request.downloadHandler.text;
                        var status = ServerStatusUtils.ParseFrom(asText);
                        OnResponseAction(status);    
                    }

                    // A non-200 reply reaches both handlers: OnResponse first with the parsed
                    // status, then OnServerError with the code and the raw body.
                    if (request.responseCode != 200)
                    {
                        if(OnServerErrorAction != null)
                            OnServerErrorAction(request.responseCode, request.downloadHandler.text);
                    }
                }
            }
        }
    }
}
