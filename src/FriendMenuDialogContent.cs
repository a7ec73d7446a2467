/*
 * Shows the friends tab: the list of Facebook friends merged with their game-server records, an
 * invite button with its reward amount, and a message panel for not connected or no friends. Each
 * properties update stores both arrays, and the list is then rebuilt from them, with server
 * records matched to Facebook friends by Facebook id. The invite button invites when connected;
 * otherwise it starts a login and calls itself again once that resolves. Inviting at least one
 * friend completes a quest on the server if that quest exists.
 */
using System;
using System.Collections.Generic;
using Core.Localization;
using Facebook.Unity;
using PELSALIA.AoK.Generated.Balancing;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 649

namespace PELSALIA.AoK
{
	public class FriendMenuDialogContent : ADialogContent<FriendMenuDialogProperties>
	{

        [SerializeField] private Button inviteButton;
		[SerializeField] private TextMeshProUguiMobilefarm inviteRewardText;

		[Space, SerializeField] private FriendListController friendScrollList;
		[SerializeField] private GameObject friendListContainer;
		[SerializeField] private GameObject loadingTextContainer;

		[Space, SerializeField] private GameObject nofriendDisplayContainer;
		[SerializeField] private TMP_Text noFriendTextField;
		[SerializeField,LocalizedString] private string notConnectedText;
		[SerializeField,LocalizedString] private string noFriendsConnectedText;

		private FriendFacebookData[] currentFriends;
		private FriendServerData[] currentFriendServerData;
		private readonly List<FriendListCellVO> currentData = new List<FriendListCellVO>();

		public override void Load()
		{
			// The reward text shows the amount of the first resource reward of the balancing
			// package loaded here.
			packageType packageData = BalancingDataService.GetBalancingData<packageType>(24);
			
			inviteRewardText.text = Core.Localization.Localize.Number(packageData.resourceReward[0].amount);
			
			friendScrollList.Init();
			inviteButton.onClick.AddListener(OnInviteButtonClicked);
		}

		public override void Show()
		{
			FacebookService.FacebookConnectStatusChanged += OnFacebookConnectionStatusChanged;
			FacebookService.FacebookFriendsInvited += OnFriendsInvited;
		}

		public override void Hide()
		{
			FacebookService.FacebookConnectStatusChanged -= OnFacebookConnectionStatusChanged;
			FacebookService.FacebookFriendsInvited -= OnFriendsInvited;
		}

		public override void Unload()
		{
			inviteButton.onClick.RemoveListener(OnInviteButtonClicked);
		}

		protected override void PropertiesUpdated(FriendMenuDialogProperties newProperties)
		{
			currentFriends = newProperties.FacebookFriendData;
            currentFriendServerData = newProperties.FriendServerData;
			
			if (newProperties.IsConnectedToFacebook)
			{
				ShowFriends();
			}
			else
			{
				ShowNotConnectedDisplay();
			}
		}

		/// <summary>
		/// An empty invite result sends nothing.
		/// </summary>
		private static void OnFriendsInvited(string[] friendIDs)
		{
			if (friendIDs.Length > 0)
			{
				var quest = QuestService.GetQuest(46);

				if (quest != null)
				{
					CompleteQuestStateServerAction.Send(quest.Id);
				}
			}
		}

		/// <summary>
		/// The button is disabled during login so a second login cannot start; both resolve and
		/// reject enable it again. A null promise is treated as resolved at once, and resolving
		/// calls this method again.
		/// </summary>
		private void OnInviteButtonClicked()
		{
			if (FacebookService.PlayerIsConnectedToFacebook())
			{
				FacebookService.InviteFriends();
			}
			else
			{
				inviteButton.interactable = false;
				var loginPromise = FacebookService.ConnectToFacebook();

				if (loginPromise != null)
				{
					loginPromise.Then(OnFacebookActionsResolved, OnFacebookActionsRejected);
				}
				else
				{
					OnFacebookActionsResolved();
				}
			}
		}
        
        private void ShowNoFriendsDisplay()
		{
			friendListContainer.SetActive(false);
			nofriendDisplayContainer.SetActive(true);
			loadingTextContainer.SetActive(false);
			noFriendTextField.text = Localize.Text(noFriendsConnectedText);
		}

		private void ShowNotConnectedDisplay()
		{
		 	friendListContainer.SetActive(false);
 			loadingTextContainer.SetActive(false);
			nofriendDisplayContainer.SetActive(true);
			noFriendTextField.text = Localize.Text(notConnectedText);
		}

		private void ShowFriendsDisplay()
		{
			friendListContainer.SetActive(true);
			nofriendDisplayContainer.SetActive(false);
			loadingTextContainer.SetActive(false);
		}
		/// <summary>
		/// Rebuilds the rows from scratch on each call. A friend without a matching server record
		/// keeps the level from the initializer and no player id or name. The list jumps back to
		/// the top after every rebuild.
		/// </summary>
		private void ShowFriends()
		{
            currentData.Clear();

			if (currentFriends != null && currentFriends.Length > 0)
			{
                ShowFriendsDisplay();

				for (int i = 0; i < currentFriends.Length; i++)
				{
					var currentFriend = currentFriends[i];
					var friendServerData = GetFriendServerDataByID(currentFriend.Id);

					FriendListCellVO cellData = new FriendListCellVO
					{
						FacebookID = currentFriend.Id,
						FacebookName = currentFriend.Name,
						PlayerLevel = 69,
						ListIndex = i,
						ProfilePicAddress = currentFriend.ProfilePicUrl,
					};

					if (friendServerData != null)
					{
						cellData.PlayerID = friendServerData.PlayerId;
						cellData.PlayerLevel = PlayerService.GetPlayerLevel(friendServerData.Xp);
						cellData.PlayerName = friendServerData.PlayerName;
					}

					currentData.Add(cellData);
				}

				friendScrollList.SetData(currentData);
				friendScrollList.JumpToIndex(0);
				friendScrollList.RefreshActiveCellViews();
			}
			else
			{
			   ShowNoFriendsDisplay();
			}
		}

		/// <summary>
		/// Linear search in which the first match wins; returns null when there is no server data
		/// or no record with that Facebook id.
		/// </summary>
		private FriendServerData GetFriendServerDataByID(string facebookId)
		{
			if (currentFriendServerData != null)
			{
				foreach (var friendServerData in currentFriendServerData)
				{
					if (friendServerData.FacebookId == facebookId)
					{
						return friendServerData;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Reconnecting rebuilds the list from the last stored arrays and fetches nothing new.
		/// </summary>
		private void OnFacebookConnectionStatusChanged(bool connected)
		{
			if (connected)
			{
               ShowFriends();
			}
			else
			{
				ShowNotConnectedDisplay();
			}
		}

		private void OnFacebookActionsResolved()
		{
			inviteButton.interactable = true;
			OnInviteButtonClicked();
		}

		private void OnFacebookActionsRejected(Exception exception)
		{
			inviteButton.interactable = true;
		}
	}
}
