/*
 * Requests a chat room by id under command 452. It replays each message of a returned room through
 * ChatService with mode None, so history is shown and queued but not counted as unread. A response
 * without a room does nothing.
 */
using PELSALIA.Generated.Protobuf.Chat;
using PELSALIA.NetworkWebSockets;

namespace PELSALIA.AoK
{
	public class GetChatRoomNetworkMessage :
		INetworkMessage<GetChatRoomRequest, GetChatRoomResponse>
	{
		public GetChatRoomNetworkMessage(long roomId)
		{
			Request = new GetChatRoomRequest
			{
				ChatRoomId = roomId,
			};
		}

		public int CommandId
		{
			get { return 452; }
		}

		public GetChatRoomRequest Request { get; private set; }

		public void HandleResponse(GetChatRoomResponse response, int statusCode)
		{
			if (response.ChatRoom != null)
			{
				var msgs = response.ChatRoom.ChatRoomMessages;
				foreach (PELSALIA.Generated.Protobuf.Chat.Message msg in msgs)
				{
					ChatService.OnMessageReceived(msg, ChatService.MessageMode.None);
				}
			}
		}
	}
}
