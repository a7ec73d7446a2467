/*
 * Hosts the friend menu with a friends tab and a points tab, and walks the loading chain for their
 * shared properties. When the player is connected, missing Facebook friends trigger a friend
 * fetch. Its reply triggers a server data request with their ids, and that reply stores the data,
 * marks loading complete and passes the properties to the content. Each stage writes into
 * oldProperties. Without a Facebook connection the points tab is inactive and the first tab is
 * forced. Event subscriptions live between DialogShow and DialogHide.
 */
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
	public class FriendMenuDialog : ADialogView<FriendMenuDialogProperties>
	{
		/// <summary>
		/// Indices into the tab setup and contents arrays.
		/// </summary>
		public const int kTabFriends = 0;
		public const int kTabPoints = 1;

		private TabSetupVO[] tabSetup;

		[UnityEngine.SerializeField] private UnityEngine.GameObject loadingContainer;
		[UnityEngine.SerializeField] private UnityEngine.GameObject allLoadedContainer;

		[UnityEngine.SerializeField, LocalizedString] private string notConnectedToFacebookTextID;

		/// <summary>
		/// While this is false, switching tabs does not push properties to the content, because
		/// they are still incomplete.
		/// </summary>
		private bool loadingCompleted = false;

		protected override void DialogLoad()
		{
			
		}

		protected override void DialogUnload()
		{
		}

		protected override void DialogShow()
		{
			contentWidget.ShowCurrentContent();
			FacebookService.AllFacebookFriendsReceived += OnAllFacebookFriendsReceived;
			FacebookService.FriendServerDataReceived += OnFriendServerDataReceived;

			FacebookService.FacebookConnectStatusChanged += OnFacebookConnectionStatusChanged;
		}

		protected override void DialogHide()
		{
			FacebookService.AllFacebookFriendsReceived -= OnAllFacebookFriendsReceived;
			FacebookService.FriendServerDataReceived -= OnFriendServerDataReceived;
			
			FacebookService.FacebookConnectStatusChanged -= OnFacebookConnectionStatusChanged;
		}

		/// <summary>
		/// Caches the base setup in tabSetup; UpdateTabs reads this cached array.
		/// </summary>
		protected override TabSetupVO[] GetTabSetup()
		{
			tabSetup = base.GetTabSetup();
			
			tabSetup[kTabPoints].IsInactive = !FacebookService.PlayerIsConnectedToFacebook();
			tabSetup[kTabPoints].IsInactiveText = Core.Localization.Localize.Text(notConnectedToFacebookTextID);

			return tabSetup;
		}
		
		protected override void OnTabSelected(int tabIndex)
		{
			base.OnTabSelected(tabIndex);
			
			if(loadingCompleted)
			{
				contentWidget.UpdateProperties(oldProperties);
			}
		}

		/// <summary>
		/// The connection flag is always overwritten from the service. When connected, missing
		/// friends start a fetch, missing server data starts a request, and only with both present
		/// is the content shown; a PreselectedTabId of -1 keeps the current tab.
		/// </summary>
		protected override void PropertiesUpdated(FriendMenuDialogProperties newProperties)
		{
			newProperties.IsConnectedToFacebook = FacebookService.PlayerIsConnectedToFacebook();

			if (newProperties.IsConnectedToFacebook)
			{
				if (newProperties.FacebookFriendData == null)
				{
					SetLoadedState(false);
					FacebookService.GetFriends();
				}
				else if (newProperties.FriendServerData == null)
				{
					SetLoadedState(false);
					RequestServerFriendData(newProperties.FacebookFriendData);
				}
				else
				{
					SetLoadedState(true);

					if (newProperties.PreselectedTabId != -1)
					{
						frame.Tabs.SwitchToTab(newProperties.PreselectedTabId);
						contentWidget.DisplayContent(new ScreenIdentifier(contents[newProperties.PreselectedTabId].ContentPrefabName, "Default"));
					}
					else
					{
						contentWidget.ShowCurrentContent();
					}
		
					contentWidget.UpdateProperties(newProperties);
				}
			}
			else
			{
				SetLoadedState(true);
				frame.Tabs.SwitchToTab(0);
				contentWidget.DisplayContent(new ScreenIdentifier(contents[0].ContentPrefabName, "Default"));
				contentWidget.UpdateProperties(newProperties);
			}

			UpdateTabs();
		}

		/// <summary>
		/// Collects the ids in enumeration order; the result arrives through
		/// FriendServerDataReceived.
		/// </summary>
		private static void RequestServerFriendData(System.Collections.Generic.IReadOnlyCollection<FriendFacebookData> friendFacebookDatas)
		{
			System.Collections.Generic.List<string> friendIds = new System.Collections.Generic.List<string>(friendFacebookDatas.Count);

			foreach (var friend in friendFacebookDatas)
			{
				friendIds.Add(friend.Id);
			}

			FacebookService.GetFacebookFriendServerData(friendIds.ToArray());
		}

		/// <summary>
		/// Stored in oldProperties so the later stages and tab switches see the friends.
		/// </summary>
		private void OnAllFacebookFriendsReceived(FriendFacebookData[] friendFacebookDatas)
		{
			oldProperties.FacebookFriendData = friendFacebookDatas;
			RequestServerFriendData(oldProperties.FacebookFriendData);
		}

		private void OnFriendServerDataReceived(FriendServerData[] friendServerDatas)
		{
			// Finished loading
			oldProperties.FriendServerData = friendServerDatas;
			SetLoadedState(true);
			
			if (oldProperties.PreselectedTabId != -1)
			{
				frame.Tabs.SwitchToTab(oldProperties.PreselectedTabId);
				contentWidget.DisplayContent(new ScreenIdentifier(contents[oldProperties.PreselectedTabId].ContentPrefabName, "Default"));
			}
			else
			{
				contentWidget.ShowCurrentContent();
			}
		
			contentWidget.UpdateProperties(oldProperties);
		}

		private void SetLoadedState(bool isLoaded)
		{
			if (isLoaded)
			{
				loadingCompleted = true;
				loadingContainer.SetActive(false);
				allLoadedContainer.SetActive(true);
			}
			else 
			{
				loadingCompleted = false;
				loadingContainer.SetActive(true);
				allLoadedContainer.SetActive(false);
			}
		}

		/// <summary>
		/// Logging out while on the points tab moves to tab 0 and refreshes its content; in every
		/// case the points tab's inactive flag is updated.
		/// </summary>
		private void OnFacebookConnectionStatusChanged(bool isConnected)
		{
			// if we log out while we are in the collect dialog
			if (!isConnected && frame.Tabs.CurrentTab == kTabPoints)
			{
				frame.Tabs.SwitchToTab(0);
				contentWidget.DisplayContent(new ScreenIdentifier(contents[0].ContentPrefabName, "Default"));
				contentWidget.UpdateProperties(oldProperties);
			}
				
			UpdateTabs();
		}
		
		/// <summary>
		/// Reads the array cached by GetTabSetup and updates only the points tab entry.
		/// </summary>
		private void UpdateTabs()
		{
			var tab = tabSetup[kTabPoints];
			
			tab.IsInactive = !FacebookService.PlayerIsConnectedToFacebook();
			
			frame.Tabs.UpdateTab(tab);
		}
	}
}
