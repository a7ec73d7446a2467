/*
 * Holds the authentication token that ChatService sends when logging into chat.
 */
namespace PELSALIA.AoK
{
	public static class ChatModel
	{
		public static string AuthToken = string.Empty;
	}
}
