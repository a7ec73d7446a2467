/*
 * Request with command id 451 that logs the player into the chat server with a player id and auth
 * token. Only status 200 leads to ChatService.OnChatSuccessfullyConnected; the response body is
 * not read.
 */
using PELSALIA.Generated.Protobuf.Chat;
using PELSALIA.NetworkWebSockets;

namespace PELSALIA.AoK {
    public class LoginChatServerNetworkMessage : INetworkMessage<LoginChatServerRequest, LoginChatServerResponse> {
        public LoginChatServerNetworkMessage(long playerId, string authToken) {
            this.Request = new LoginChatServerRequest()
            {
                PlayerId = playerId,
                AuthenticationToken = authToken
            };
        }

        #region INetworkMessage

        public int CommandId { get { return 451; } }

        public LoginChatServerRequest Request { get; }

        public void HandleResponse(LoginChatServerResponse response, int statusCode) {
            if (statusCode == 200) {
                ChatService.OnChatSuccessfullyConnected ();
            } else {
            }
        }

        #endregion
    }
}
