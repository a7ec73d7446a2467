/*
 * Wraps Google Play Games: it configures and activates the platform lazily, signs the player in,
 * and links the signed-in Google account to a game player on the server. ConnectToGoogle starts a
 * chain of callbacks: login, a fresh server auth code, a server lookup of which player owns the
 * Google account, and then a direct link, nothing further, or an account-choice dialog. The whole
 * chain settles the single shared connectPromise. After each successful login it subscribes to
 * game events and reports achievements from them. Public entry points run Init first when needed
 * and replay themselves from Init's callback.
 */
using System;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace PELSALIA.AoK {
	public static class GooglePlayGamesService {
		/// <summary>
		/// Set once by Init and never cleared, so any later Init call returns at once without
		/// running its callback.
		/// </summary>
		private static bool isInitialized;
		/// <summary>
		/// Shared by the whole connect chain. ConnectToGoogle reuses it while it is Pending, so
		/// re-entries from Init or login get the same promise. The success, failure and cancel
		/// handlers null it after settling it.
		/// </summary>
		private static Promise connectPromise;
		/// <summary>
		/// Player id that the server links to the Google account, with 0 meaning none is known.
		/// OnGoogleConnectSuccess compares it with the current player id to decide whether to
		/// switch accounts.
		/// </summary>
		private static long connectedPlayerId;
		/// <summary>
		/// Holds the latest server auth code and is overwritten by each GetNewAuthCode before its
		/// callback runs, so callbacks read it here rather than receiving it.
		/// </summary>
		private static string authCode;

		/// <summary>
		/// Receives the result of PlayerIsConnectedToGoogle after a link, a failure or a
		/// disconnect.
		/// </summary>
		public static System.Action<bool> GoogleConnectStatusChanged;

		public static void Init(System.Action callback = null) {
			if (isInitialized) {
				return;
			}

			// Asks for email, an ID token and a server auth code without forcing a refresh. The
			// sign-out callback clears the stored GPGActive flag.
			PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
			                                      .RequestEmail()
			                                      .RequestServerAuthCode(false)
			                                      .RequestIdToken()
			                                      .WithSignOutCallback(SignOutCallback)
			                                      .Build();
			PlayGamesPlatform.InitializeInstance(config);
			PlayGamesPlatform.DebugLogEnabled = true;
			PlayGamesPlatform.Activate();
			isInitialized = true;

			// Login writes GPGActive as 1 or 0 and SignOutCallback clears it, so it carries the
			// last login outcome across launches. A silent login is tried only when the flag is
			// set and the platform is not yet authenticated, and the callback runs on either
			// outcome.
			bool wasConnectedToGPG = PlayerPrefs.GetInt("GPGActive", 0) > 0;
			bool isAuthenticated = PlayGamesPlatform.Instance.IsAuthenticated();

			if (wasConnectedToGPG && !isAuthenticated) {
				GooglePlayGamesService.Login(true, callback, callback);
			} else {
				callback.Dispatch();
			}
		}

		/// <summary>
		/// Before Init has run, the call is replayed from Init's callback; Init fires that
		/// callback after its own silent login settles, or at once when it starts none.
		/// </summary>
		public static void Login(bool silent = false, System.Action successCallback = null, System.Action failCallback = null) {
			if (!isInitialized) {
				GooglePlayGamesService.Init(() => { GooglePlayGamesService.Login(silent, successCallback, failCallback); });
				return;
			}

			// The second argument passes the silent flag through. The stored flag follows the
			// outcome, and Save persists it on both paths.
			PlayGamesPlatform.Instance.Authenticate((bool success) => {
				if (success) {
					PlayerPrefs.SetInt("GPGActive", 1);
					GooglePlayGamesService.OnLoginSuccess();
					successCallback.Dispatch();
				} else {
					PlayerPrefs.SetInt("GPGActive", 0);
					failCallback.Dispatch();
				}

				PlayerPrefs.Save();
			}, silent);
		}

		/// <summary>
		/// Removing the handlers before adding them keeps each one subscribed only once, however
		/// many times login succeeds.
		/// </summary>
		public static void OnLoginSuccess() {
			RemoveListeners();
			AddListeners();
		}

		#region Achievements

		private static void AddListeners() {
			PlayerService.MyPlayerLevelChanged += OnPlayerLevelChanged;
			DogService.DogUsedSuccessfully += OnDogSendSuccessfully;
			ExpansionService.ExpansionUnlocked += OnExpansionUnlocked;
			MarketService.SendContractEvent += OnSendContract;
			QuestService.QuestCompletedEvent += OnQuestCompleted;
			CoopService.MyCoopUpdated += OnMyCoopUpdated;
			FarmService.HappinessUpdated += OnHappinessUpdated;
		}

		private static void RemoveListeners() {
			PlayerService.MyPlayerLevelChanged -= OnPlayerLevelChanged;
			DogService.DogUsedSuccessfully -= OnDogSendSuccessfully;
			ExpansionService.ExpansionUnlocked -= OnExpansionUnlocked;
			MarketService.SendContractEvent -= OnSendContract;
			QuestService.QuestCompletedEvent -= OnQuestCompleted;
			CoopService.MyCoopUpdated -= OnMyCoopUpdated;
			FarmService.HappinessUpdated -= OnHappinessUpdated;
		}

		/// <summary>
		/// Each guard re-enters this method after Init or an interactive login. No fail callback is
		/// given, so a failed login shows nothing.
		/// </summary>
		public static void ShowAchievementUI() {
			if (!isInitialized) {
				Init(ShowAchievementUI);
				return;
			}

			if (!PlayGamesPlatform.Instance.IsAuthenticated()) {
				Login(false, ShowAchievementUI);
				return;
			}

			Social.ShowAchievementsUI();
		}

		private static void CompleteAchievement(string achievementId) {
			// Reporting 100 percent completes the achievement, and the result is ignored.
			Social.ReportProgress(achievementId, 100.0f, (bool success) => { });
		}
		
		private static void IncreaseAchievementStep(string achievementId, int stepIncrease = 1) {
			// Adds steps to an incremental achievement, one step by default; the result is
			// ignored.
			PlayGamesPlatform.Instance.IncrementAchievement(achievementId, stepIncrease, (bool success) => { });
		}

		/// <summary>
		/// The thresholds add up, so level 30 reports both the level-10 and the level-25
		/// achievements. Every level change reports them again.
		/// </summary>
		private static void OnPlayerLevelChanged(int playerLevel) {
			if (playerLevel >= 10) {
				CompleteAchievement("<achievement-id-master-of-mill>");
			}

			if (playerLevel >= 25) {
				CompleteAchievement("<achievement-id-master-of-window>");
			}

			if (playerLevel >= 50) {
				CompleteAchievement("<achievement-id-master-of-farm>");
			}
		}

		private static void OnDogSendSuccessfully() {
			IncreaseAchievementStep("<achievement-id-set-fleas-free>");
		}

		/// <summary>
		/// Ignores which farm or expansion fired the event and recounts main-farm expansions, so
		/// any unlock at 20 or more reports completion.
		/// </summary>
		private static void OnExpansionUnlocked(FarmsType farmsType, int expansionId) {
			int mainFarmExpansionCount = ExpansionService.GetExpansionCount(true, FarmsType.MainFarm);
			if (mainFarmExpansionCount >= 20) {
				CompleteAchievement("<achievement-id-total-construction>");
			}
		}

		private static void OnSendContract(FarmsType farmType) {
			IncreaseAchievementStep("<achievement-id-build-networker>");
		}

		private static void OnQuestCompleted() {
			IncreaseAchievementStep("<achievement-id-farmax-guru>");
		}

		private static void OnMyCoopUpdated(CoopData coop) {
			// Requires both a non-null coop and PlayerHasCoop to be true.
			if (coop != null && CoopService.PlayerHasCoop()) {
				CompleteAchievement("<achievement-id-cowork-rules>");
			}
		}

		private static void OnHappinessUpdated(FarmData farmData) {
			// The check is strictly greater, so a happiness of exactly 200 does not count.
			if (farmData.Happiness > 200) {
				CompleteAchievement("<achievement-id-supreme>");
			}
		}

		#endregion


		private static void SignOutCallback() {
			PlayerPrefs.SetInt("GPGActive", 0);
			PlayerPrefs.Save();
		}

		public static IPromise ConnectToGoogle() {
			// A promise that has already settled is replaced, so each new connect attempt gets a
			// fresh promise.
			if (connectPromise == null || connectPromise.State != Statuses.Pending) {
				connectPromise = new Promise();
			}

			if (!isInitialized) {
				Init(() => ConnectToGoogle());
				return connectPromise;
			}

			if (!PlayGamesPlatform.Instance.IsAuthenticated()) {
				// A failed login rejects with a null reason, while success re-enters here to fetch
				// an auth code.
				GooglePlayGamesService.Login(false, () => ConnectToGoogle(), () => { connectPromise.Reject(null); });												
			} else {
				GetNewAuthCode(OnAuthCodeReceived);
			}
			
			return connectPromise;
		}

		/// <summary>
		/// A null or empty code rejects the promise without clearing it. Because it is no longer
		/// Pending, the next ConnectToGoogle replaces it.
		/// </summary>
		private static void OnAuthCodeReceived() {
			if (string.IsNullOrEmpty(authCode)) {
				GGLog.LogWarning("Auth code is empty!", LogMessageType.GooglePlayGames);
				connectPromise.Reject(new Exception("Auth code is empty"));
				return;
			}
			GoogleConnectInfoServerAction.Send(authCode, OnGoogleConnectInfoReceived, OnGoogleConnectInfoFailed);
		}

		/// <summary>
		/// The server reply picks the branch. Null means no player is linked yet, so the current
		/// one is linked. The current player's id means it is already linked, so the promise
		/// resolves. Any other id lets the user choose between the device's player and the server's
		/// player.
		/// </summary>
		private static void OnGoogleConnectInfoReceived(ConnectedPlayerParam connectedPlayer) {
			if (connectedPlayer == null) { // No google id associated with this player, Connect to this player
				// Server auth codes are single-use and the previous one was spent on the info
				// request, so a new one is fetched before linking.
				GetNewAuthCode(() => {
					GoogleConnectServerAction.Send(authCode, PlayerService.MyPlayerId, OnGoogleConnectSuccess, OnGoogleConnectFailed);
				});							
			} else if (connectedPlayer.Id == PlayerService.MyPlayerId) { // Already connected to this player
				connectedPlayerId = connectedPlayer.Id;
				GoogleConnectStatusChanged.Dispatch(PlayerIsConnectedToGoogle());
				if (connectPromise != null) {
					connectPromise.Resolve();
					connectPromise = null;
				}					
			} else {
				connectedPlayerId = connectedPlayer.Id;
				
				ChooseAccountDialogProperies properties = new ChooseAccountDialogProperies {
					connectedPlayer = connectedPlayer,
					DeviceAccountSelected = OnDeviceAccountChoosen,
					ServerAccountSelected = OnServerAccountChoosen,
					UserCanceled = OnUserCanceledSelection
				};

				UIService.OpenDialog(new OpenDialogVO(
					identifier: ScreenIdentifierType.ChooseAccountDialogIdentifier, 
					data: properties, 
					priority: DialogPriority.Foreground));

			}
		}

		/// <summary>
		/// Links the Google account to the player on this device.
		/// </summary>
		private static void OnDeviceAccountChoosen() {
			GetNewAuthCode(() => {
				GoogleConnectServerAction.Send(authCode, PlayerService.MyPlayerId, OnGoogleConnectSuccess, OnGoogleConnectFailed);
			});			
			UIService.CloseDialog(ScreenIdentifierType.ChooseAccountDialogIdentifier);
		}

		/// <summary>
		/// Links the Google account to the player the server reported, which OnGoogleConnectSuccess
		/// then switches to.
		/// </summary>
		private static void OnServerAccountChoosen() {
			GetNewAuthCode(() => {
				GoogleConnectServerAction.Send(authCode, connectedPlayerId, OnGoogleConnectSuccess, OnGoogleConnectFailed);
			});						
			UIService.CloseDialog(ScreenIdentifierType.ChooseAccountDialogIdentifier);
		}

		private static void OnUserCanceledSelection() {
			if (connectPromise != null) {
				connectPromise.Reject(new Exception(string.Empty));
				connectPromise = null;	
			}
		}

		/// <summary>
		/// When connectedPlayerId differs from the current player, the game switches to that
		/// player. It disconnects Facebook, stores the id for the last host, drops pending
		/// asset-bundle requests, closes settings, rejoins as that player and refetches data.
		/// </summary>
		private static void OnGoogleConnectSuccess() {
			connectPromise.Resolve();
			connectPromise = null;

			if (connectedPlayerId != PlayerService.MyPlayerId) {
				// Switch Account!
				FacebookService.DisconnectFromFacebook();
				// Stores the id under a key derived from NetworkModel.LastHost, so that host's
				// next session resolves to this player.
				PlayerPrefs.SetString(AccountPlayerPrefsIds.GetKeyForPlayerId(NetworkModel.LastHost), connectedPlayerId.ToString());
				PlayerPrefs.Save();
				AssetBundleService.RemoveAllRequests();
                UIService.CloseDialog(ScreenIdentifierType.SettingsDialogIdentifier);

				PlayerModel.JoinAsPlayerId(connectedPlayerId);
				AppStateService.GoToFetchDataState();
			}

			GoogleConnectStatusChanged.Dispatch(PlayerIsConnectedToGoogle());
		}

		private static void OnGoogleConnectFailed(StatusCode statusCode) {
			// Clears the link before dispatching, so listeners see the state after the failure.
			connectedPlayerId = 0;

			GoogleConnectStatusChanged.Dispatch(PlayerIsConnectedToGoogle());
			connectPromise.Reject(new Exception("Connection failed on server side"));
			connectPromise = null;
		}

		private static void OnGoogleConnectInfoFailed(StatusCode statusCode) {
			// Leaves connectPromise set, but once it is rejected the next ConnectToGoogle replaces
			// it.
			connectPromise.Reject(new Exception($"Could not connect: {statusCode}"));
		}

		public static void SetConnectedPlayerId(long playerId) {
			connectedPlayerId = playerId;
		}

		private static void GetNewAuthCode(System.Action callback) {
			PlayGamesPlatform.Instance.GetAnotherServerAuthCode(true, (string newAuthCode) => {
				// The code is stored before the callback is queued, so the callback reads this
				// value.
				authCode = newAuthCode;

				// get back to the main thread, the auth code callback may not be called on the main thread
				GooglePlayGames.OurUtils.PlayGamesHelperObject.RunOnGameThread(callback);
			});
		}

		public static bool PlayerIsConnectedToGoogle() {
			// The && binds tighter than the ||. A stored AccountSaveOnGoogle of 1 reports
			// connected even when connectedPlayerId is 0.
			return connectedPlayerId != 0 && connectedPlayerId == PlayerModel.MyPlayerId 
			       || PlayerPrefs.GetInt("AccountSaveOnGoogle", 0) == 1;
		}

		public static void DisonnectFromGoogle() {
			// Clears both values that PlayerIsConnectedToGoogle reads, so the dispatch below
			// always sends false.
			connectedPlayerId = 0;
			
			PlayerPrefs.SetInt("AccountSaveOnGoogle", 0);
			
			PlayGamesPlatform.Instance.SignOut();
			GoogleConnectStatusChanged.Dispatch(PlayerIsConnectedToGoogle());
		}
	}
}
