/*
 * Request with command id 453 that posts a text message to the chat room with the given id;
 * HandleResponse does nothing with the response or status code.
 */
using PELSALIA.Generated.Protobuf.Chat;
using PELSALIA.NetworkWebSockets;

namespace PELSALIA.AoK {
    public class PostInChatRoomNetworkMessage : INetworkMessage<PostInChatRoomRequest, PostInChatRoomResponse> {

        public PostInChatRoomNetworkMessage(string message, long roomId) {
            this.Request = new PostInChatRoomRequest()
            {
                ChatMessage = message,
                ChatRoomId = roomId
            };
        }

        #region INetworkMessage

        public int CommandId { get { return 453; } }

        public PostInChatRoomRequest Request { get; }

        public void HandleResponse(PostInChatRoomResponse response, int statusCode) {
        }

        #endregion
    }
}
