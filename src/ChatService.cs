/*
 * Keeps one websocket sender to the chat server for the player's coop room. Initialize builds it
 * once, hooks coop updates and connects when the player has a coop. Each connection first closes
 * the old one, arms a retry timer, connects, logs in and requests the room. Incoming messages
 * become CoopChatEntry values that go to listeners and, while polling mode is on, to a queue.
 * Errors schedule a reconnect after a fixed delay. Each time the retry timer fires, the next wait
 * gets longer, until a successful connection resets both timers and the multiplier.
 */
using System;
using System.Collections.Generic;
using PELSALIA.NetworkWebSockets;
using UnityEngine;

namespace PELSALIA.AoK
{
	public static class ChatService
	{
		/// <summary>
		/// Tells OnMessageReceived whether an entry raises the unread count; room history fetched
		/// on connect uses None.
		/// </summary>
		public enum MessageMode
		{
			None,
			MarkAsUnread,
		}

		/// <summary>
		/// Marks that no coop is known, so the first real coop id reported differs from it and
		/// triggers a connection.
		/// </summary>
		private const long NoCoopId = -1;
		/// <summary>
		/// Seconds between a chat error and the forced reconnect.
		/// </summary>
		private const int ReconnectInterval = 5;
		/// <summary>
		/// Base wait for the retry timer, multiplied by ReconnectionRetryCount: 10 s on the first
		/// attempt, 20 s after one retry, 30 s after two.
		/// </summary>
		private const int RetryConnectionAfterSeconds = 10;
		private static readonly DateTime Epoch;
		private static readonly DefaultTimer ReconnectDueToErrorTimer;
		private static readonly DefaultTimer ConnectionRetryTimer;

		/// <summary>
		/// Starts at 1, grows each time the retry timer fires, and is reset to 1 on a successful
		/// connection.
		/// </summary>
		private static int ReconnectionRetryCount;

		/// <summary>
		/// Source of the local Id given to each entry; reset to 0 when the client closes.
		/// </summary>
		private static int MessageCount;

		private static bool _pollingModeEnabled;
		/// <summary>
		/// Entries kept for polling; filled only while polling mode is on.
		/// </summary>
		private static readonly List<CoopChatEntry> QueuedMessages;
		private static ChatStatus _chatConnectionStatus;

		private static long CurrentCoopId;

		private static NetworkSender Sender;

		static ChatService()
		{
			Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			ReconnectDueToErrorTimer = new DefaultTimer("Chat Reconnect", 0, ForceNewConnectionToChat);
			ConnectionRetryTimer = new DefaultTimer("Chat Retry Connection", 0, RetryConnectionToChat);
			ReconnectionRetryCount = 1;
			_pollingModeEnabled = true;
			QueuedMessages = new List<CoopChatEntry>();
			_chatConnectionStatus = ChatStatus.Disconnected;
			CurrentCoopId = NoCoopId;
			UnreadMessageCount = 0;
		}

		private static string ServerUrl
		{
			get { return Configurations.GameRuntimeConfiguration.ChatLiveUrl; }
		}

		public static event Action<CoopChatEntry> MessageReceived;
		public static event Action ClearAllMessages;
		public static event Action<bool> PollingModeChanged;
		public static event Action<ChatStatus> ChatStatusChanged;

		/// <summary>
		/// The change event fires before the field is written, so handlers reading this property
		/// still see the old value. Turning polling off drops queued entries and the unread count.
		/// </summary>
		public static bool PollingModeEnabled
		{
			get
			{
				return _pollingModeEnabled;
			}
			set
			{
				if (_pollingModeEnabled != value)
				{
					PollingModeChanged.Dispatch(value);
				}
				_pollingModeEnabled = value;
				if (!value)
				{
					QueuedMessages.Clear();
					UnreadMessageCount = 0;
				}
			}
		}

		public static int UnreadMessageCount { get; private set; }

		/// <summary>
		/// Dispatches ChatStatusChanged only on a real change, so assigning the same status again
		/// is silent.
		/// </summary>
		public static ChatStatus ChatConnectionStatus
		{
			get
			{
				return _chatConnectionStatus;
			}
			private set
			{
				if (_chatConnectionStatus == value)
				{
					return;
				}
				_chatConnectionStatus = value;
				ChatStatusChanged.Dispatch(value);
			}
		}

		/// <summary>
		/// The sender, its handlers and the coop listener are set up only on the first call; every
		/// call reconnects when the player has a coop.
		/// </summary>
		public static void Initialize()
		{
			if (Sender == null)
			{
				Sender = new NetworkSender();
				Sender.ErrorCallback += OnChatError;
				Sender.AddPushMessagesHandler(new NewMessageInChatRoomPushedMessage());
				SingleInitialization();
			}

			if (CoopService.PlayerHasCoop())
			{
				ForceNewConnectionToChat();
			}
		}

		/// <summary>
		/// Logs the error, with a fixed text when no exception is given, and schedules a reconnect
		/// ReconnectInterval seconds later instead of reconnecting at once.
		/// </summary>
		private static void OnChatError(Exception obj)
		{
			string message = obj != null ? obj.Message : "Unknown exception";
			GGLog.LogError(message, LogMessageType.Chat);
			TryReconnect();
		}

		private static void SingleInitialization()
		{
			AddListeners();
		}

		private static void AddListeners() {
			CoopService.MyCoopUpdated += OnMyCoopUpdated;
		}

		private static void RemoveListeners() {
			CoopService.MyCoopUpdated -= OnMyCoopUpdated;
		}

		/// <summary>
		/// The retry timer is armed before connecting, so an attempt that never reports success is
		/// retried later. A failed connect only resets the status and leaves retrying to that
		/// timer. After connecting, login is sent before the room request for the player's coop.
		/// </summary>
		private static async void CreateNewChatClient()
		{
			UpdateEndTimeStampOfTimer(ConnectionRetryTimer, RetryConnectionAfterSeconds * ReconnectionRetryCount);
			ChatConnectionStatus = ChatStatus.Connecting;
			try
			{
				await Sender.ConnectAsync(ServerUrl);
			}
			catch (Exception exception)
			{
				ChatConnectionStatus = ChatStatus.Disconnected;
				GGLog.LogWarning(exception.Message, LogMessageType.Chat);
				return;
			}

			long myPlayerId = PlayerService.MyPlayerId;
			string authToken = ChatModel.AuthToken;
			var loginMessage = new LoginChatServerNetworkMessage(myPlayerId, authToken);
			await Sender.SendNetworkMessageAsync(loginMessage);

			var getRoomMessage = new GetChatRoomNetworkMessage(PlayerService.MyPlayer.CoopId);
			await Sender.SendNetworkMessageAsync(getRoomMessage);
		}

		/// <summary>
		/// Skipped while a connection is in progress or already down. Otherwise it disconnects,
		/// wipes displayed and queued messages and resets the counters, so the next room fetch
		/// restarts entry ids at 1.
		/// </summary>
		private static void CloseChatClient()
		{
			if (ChatConnectionStatus == ChatStatus.Connecting)
			{
				return;
			}
			if (ChatConnectionStatus == ChatStatus.Disconnected)
			{
				return;
			}

			ChatConnectionStatus = ChatStatus.Disconnected;
			Sender.Disconnect();
			ClearAllMessages.Dispatch();
			QueuedMessages.Clear();
			UnreadMessageCount = 0;
			MessageCount = 0;
		}

		/// <summary>
		/// Returns the same list that incoming messages are appended to, so its contents change
		/// until polling is turned off or the client closes.
		/// </summary>
		public static List<CoopChatEntry> PollPendingMessages()
		{
			var result = QueuedMessages;
			return result;
		}

		/// <summary>
		/// By default only moves the reconnect timer to ReconnectInterval seconds from now; passing
		/// true reconnects immediately.
		/// </summary>
		private static void TryReconnect(bool shouldTryToReconnectInstantly = false)
		{
			if (shouldTryToReconnectInstantly)
			{
				ForceNewConnectionToChat();
			}
			else
			{
				UpdateEndTimeStampOfTimer(ReconnectDueToErrorTimer, ReconnectInterval);
			}
		}

		/// <summary>
		/// Timer end times are real seconds since startup, for example 100.0 plus 5 gives 105.0.
		/// </summary>
		private static void UpdateEndTimeStampOfTimer(DefaultTimer timer, int secondsFromNow)
		{
			float endSeconds = TimeUtil.RealTimeSinceStartup + secondsFromNow;
			timer.UpdateEndTimeStamp((endSeconds));
		}

		/// <summary>
		/// Posts to the room whose id is the player's current CoopId.
		/// </summary>
		public static async void SendMessage(string text)
		{
			var networkMessage = new PostInChatRoomNetworkMessage(text, PlayerService.MyPlayer.CoopId);
			await Sender.SendNetworkMessageAsync(networkMessage);
		}

		/// <summary>
		/// Does nothing for players without a coop or before Initialize has created the sender;
		/// otherwise schedules a delayed reconnect.
		/// </summary>
		public static void CheckChatStatus()
		{
			if (!CoopService.PlayerHasCoop()) {
				return;
			}

			if (Sender != null) {
				TryReconnect();
			}
		}

		/// <summary>
		/// Reconnects only when the coop id differs from the last one seen, for example -1 to 42 or
		/// 42 to 57. A null coop closes the client and forgets the id.
		/// </summary>
		private static void OnMyCoopUpdated(CoopData coopData)
		{
			if (coopData != null)
			{
				if (CurrentCoopId != coopData.Id)
				{
					ForceNewConnectionToChat();
				}

				CurrentCoopId = coopData.Id;
			}
			else
			{
				CurrentCoopId = NoCoopId;
				CloseChatClient();
			}
		}

		/// <summary>
		/// Fired by the retry timer: raises the multiplier for the next wait and sets the status to
		/// None, so the Connecting guards in ForceNewConnectionToChat and CloseChatClient no longer
		/// stop the stalled attempt from being torn down and restarted.
		/// </summary>
		private static void RetryConnectionToChat()
		{
			ReconnectionRetryCount++;
			ChatConnectionStatus = ChatStatus.None;
			ForceNewConnectionToChat();
		}

		/// <summary>
		/// Does nothing while connecting or while the configuration marks chat as under
		/// maintenance; otherwise closes any open client before opening a new one.
		/// </summary>
		private static void ForceNewConnectionToChat()
		{
			
			if (ChatConnectionStatus == ChatStatus.Connecting)
			{
				return;
			}
			if (Configurations.GameRuntimeConfiguration.ChatUnderMaintenance)
			{
				return;
			}

			CloseChatClient();
			CreateNewChatClient();
		}

		/// <summary>
		/// Besides closing, cancels both timers so no scheduled reconnect reopens the chat.
		/// </summary>
		public static void Disconnect()
		{
			CloseChatClient();
			TimeService.CancelTimer(ReconnectDueToErrorTimer);
			TimeService.CancelTimer(ConnectionRetryTimer);
		}

		/// <summary>
		/// Reads the value as seconds since the Unix epoch in UTC; 60 gives one minute past it.
		/// </summary>
		private static DateTime FromUnixTime(long unixTime)
		{
			return Epoch.AddSeconds(unixTime);
		}

		/// <summary>
		/// A message counts as unread only in MarkAsUnread mode while polling is on. Each entry
		/// gets the next local id and goes to MessageReceived listeners. It is also queued when
		/// polling is enabled.
		/// </summary>
		internal static void OnMessageReceived(PELSALIA.Generated.Protobuf.Chat.Message msg, MessageMode mode)
		{
			if (mode == MessageMode.MarkAsUnread && _pollingModeEnabled)
			{
				UnreadMessageCount++;
			}

			MessageCount++;
			var chatDisplayMessage = new CoopChatEntry
			{
				Id              = MessageCount,
				PlayerId        = msg.PlayerId,
				PlayerName      = msg.PlayerName,
				Text            = msg.OriginalMessage,
				TimeStamp       = FromUnixTime(msg.CreationTimestamp),
				Level           = PlayerService.GetPlayerLevel(msg.Xp, 1),
				IsOwnChat       = msg.PlayerId == PlayerService.MyPlayerId,
				ProfilePictureId = msg.ProfilePictureId,
				ProfilePictureAssetName = PlayerInventoryService.GetProfilePictureAssetName(msg.ProfilePictureId),
			};

			MessageReceived.Dispatch(chatDisplayMessage);

			if (_pollingModeEnabled)
			{
				QueuedMessages.Add(chatDisplayMessage);
			}
		}

		/// <summary>
		/// Resets the retry multiplier to 1 and cancels both timers before reporting Connected.
		/// </summary>
		internal static void OnChatSuccessfullyConnected()
		{
			ReconnectionRetryCount = 1;
			TimeService.CancelTimer(ReconnectDueToErrorTimer);
			TimeService.CancelTimer(ConnectionRetryTimer);
			ChatConnectionStatus = ChatStatus.Connected;
		}
	}
}
