/*
 * Shared state of the friend menu, filled in stages; a PreselectedTabId of -1 keeps the current
 * tab.
 */
namespace PELSALIA.AoK
{
	public class FriendMenuDialogProperties : IUIProperties
	{
		public FriendFacebookData[] FacebookFriendData;
		public FriendServerData[] FriendServerData;

		public bool IsConnectedToFacebook;

		public int PreselectedTabId = -1;
	}
}
