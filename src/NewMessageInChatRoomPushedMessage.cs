/*
 * Handles the server-pushed notice with command id 454 by passing its message to ChatService
 * marked as unread, without checking the status code.
 */
using PELSALIA.Generated.Protobuf.Chat;
using PELSALIA.NetworkWebSockets;

namespace PELSALIA.AoK {
    public class NewMessageInChatRoomPushedMessage : PushedNetworkMessage<NewMessageInChatRoomNotice> {

        public NewMessageInChatRoomPushedMessage() {
        }

        public override int CommandId { get { return 454; } }

        protected override void HandlePushedResponse(NewMessageInChatRoomNotice response, int statusCode) {
            ChatService.OnMessageReceived(response.Message, ChatService.MessageMode.MarkAsUnread);
        }
    }
}
