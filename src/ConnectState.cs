// Project includes

using System;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Represents the GameState of the Login state
    /// </summary>
    public class ConnectState : AppStateService.AAppState
    {
        public const string integration = "integration.gameserver.example";
        public const string staging = "staging.gameserver.example";
        private const int portNumber = 444;

        /// <summary>
        /// Read once, when the instance is created; the static helpers below cannot use it.
        /// </summary>
        private readonly string prod = Configurations.GameRuntimeConfiguration.ProductionUrl;

        /// <summary>
        /// Shared by every instance. ConnectState lists itself so a failed websocket connection can
        /// re-enter it.
        /// </summary>
        private static readonly Type[] validTransitionStates =
        {
            typeof(FetchDataState),
            typeof(ConnectState), // can restart itself in case of websocket connection error
        };
        
        // --- Constructors ---

        public ConnectState()
        {
        }

        // --- Properties ---

        public override Type[] ValidTransitionStates
        {
            get
            {
                return validTransitionStates;
            }
        }
        
        public override bool IsAccessibleFromAnyState { get { return true; } }

        // --- Methods ---

        /// <summary>
        /// This method gets executed every time this gamestate is entered.
        /// </summary>
        /// <param name="previousState">GameState we come from to this one. It is null when the first state is entered.</param>
        public override Promise Enter(AppStateService.AAppState previousState)
        {
            Promise promise = new Promise();

            // Either ask the gateway which server to use or reuse the last host and port. The
            // returned promise resolves at once and does not wait for the connection.
            if (NetworkService.IsServerSelectionWanted)
            {
                RequestTargetServer();
            }
            else
            {
                OnServerSelected(NetworkService.LastHost, NetworkService.LastPort);
            }

            promise.Resolve();
            return promise;
        }

        /// <summary>
        /// Connecting logic for development and debugging
        /// </summary>
        static void ConnectForDebug()
        {
            // --- Parameter Reset ---
            if (UnityEngine.Input.touchCount > 3)
            {
                // Touching with more than three fingers wipes all saved preferences, including
                // "Forced_Host".
                GGLog.LogWarning("Player prefs deleted!", LogMessageType.StartUp);
                UnityEngine.PlayerPrefs.DeleteAll();
            }
            
            // --- Connection Type ---
            if (UnityEngine.Input.touchCount == 2)
            {
                // Two fingers force integration; one finger reuses the last host. Any other count
                // connects nowhere.
                OnServerSelected(ConnectState.integration, portNumber);
            }
            else if (UnityEngine.Input.touchCount == 1)
            {
                OnServerSelected(NetworkService.LastHost, NetworkService.LastPort);
            }
        }

        /// <summary>
        /// Connecting logic for release builds
        /// </summary>
        void ConnectForRelease()
        {
            // --- Connect to GGServer ---
            if (UnityEngine.Input.touchCount > 1)
            {
                //Integration
                OnServerSelected(ConnectState.integration, portNumber);
            }
            else
            {
                // Reads 0 when the key is unset, which lands in the default case and uses staging.
                // 1 is production, 2 staging and 3 integration.
                int temp = UnityEngine.PlayerPrefs.GetInt("Forced_Host");
                switch (temp)
                {
                        case 1:
                            OnServerSelected(prod, portNumber);
                            break;
                        case 2: 
                            OnServerSelected(ConnectState.staging, portNumber);
                            break;
                        case 3:
                            OnServerSelected(ConnectState.integration, portNumber);
                            break;
                        default:
                            OnServerSelected(ConnectState.staging, portNumber);
                            break;
                }
            }
        }

        /// <summary>
        /// The selection of a server can be set either remotely or taken from the last connection.
        /// Once the host is known, connect the client to GGServer, login etc.
        /// </summary>
        /// <param name="host">The host to which the client shall connect (GGServer, Staging, etc)</param>
        /// <param name="port">The port of the host to connect to</param>
        static void OnServerSelected(string host, int port)
        {
            // Clears any locks left from an earlier attempt, since this method also runs again
            // when ConnectState restarts itself.
            LockService.ClearLocks();
            // --- Async process to switch to main scene and prepare for game ---
            Promise.Sequence(
                // Start tracking process of connecting to ggserver
                () =>
                {
                    // Steps run in order and each waits on the previous promise. A rejection skips
                    // the rest and goes to HandleConnectionError.
                    LoadingService.SetCurrentState(InitializationStep.Connecting);
                    return Tracking.TrackLoadingProcessStart(LoadingProcessSteps.CONNECT);
                },

                // Establish connection
                () => NetworkService.Connect(host, port),

                // Stop tracking and send client connection information
                () => Tracking.TrackLoadingProcessEnds(LoadingProcessSteps.CONNECT),
                NetworkService.PingServer,
                Tracking.SendClientConnection,

                // Start tracking process of logging in
                () =>
                {
                    LoadingService.SetCurrentState(InitializationStep.Login);
                    return Tracking.TrackLoadingProcessStart(LoadingProcessSteps.PLAYER_LOGGED_IN);
                },
                AccountService.Login,
                () => Tracking.TrackLoadingProcessEnds(LoadingProcessSteps.PLAYER_LOGGED_IN)


            ).Then(() =>
            {
                // Runs only after login succeeds; clearing the attempt counter here gives a later
                // reconnect a fresh count.
                NetworkService.IsInQueingMode = false;
                // Reset connection attempts counter to 0 for next reconnection
                NetworkService.ResetConnectionAttempts();
                
                // --- Fetch Player Data ---
                AppStateService.GoToFetchDataState();
            }, HandleConnectionError);
        }

        public override Promise Exit(AppStateService.AAppState nextState)
        {
            Promise promise = new Promise();
            promise.Resolve();
            return promise;
        }

        private static void HandleConnectionError(Exception exception)
        {
            // These three login failures return without the connection-lost dialog or
            // EndConnectProcess.
            if (exception is AccountService.LoginException loginException)
            {
                if (loginException.LowVersionError || loginException.AccessDenied || loginException.InvalidBusinessTerms)
                {
                    return;
                }
            }
            
            GGLog.LogWarning(new StartupLogVO(6002, exception.Message), LogMessageType.StartUp);
            UIService.OpenDialog(new OpenDialogVO(PELSALIA.AoK.Generated.ScreenIdentifierType.ConnectionLostDialogIdentifier, new ConnectionLostDialog.ConnectionLostProperties() { ExceptionMessage = exception.Message }, DialogPriority.Foreground));
            // Ends the connect process as failed after the dialog has been opened.
            NetworkService.EndConnectProcess(false);
        }

        private void RequestTargetServer()
        {
            // Runs as a coroutine. Both network and server errors fall back to production on port
            // 444; a server error's text is parsed first, and as Unknown it selects production there.
            UnityEventHook.StartCoroutine(new ClientGatewayConnectionBuilder()
                .SetOnNetworkError(errorCode =>
                {
                    GGLog.LogWarning("Something went wrong, and returned error: " + errorCode, LogMessageType.ClientGateway);
                    OnServerSelected(prod, portNumber);
                })
                .SetOnServerError((errorCode, messageText) =>
                {
                    GGLog.LogWarning(string.Format("Request failed (status: {0} -- {1})", errorCode, messageText), LogMessageType.ClientGateway);
                })
                .SetOnResponse(serverStatus =>
                {
                    switch (serverStatus)
                    {
                        case ServerStatusEnum.Unknown:
                            // Unknown falls back to production, like the error paths.
                            OnServerSelected(prod, ConnectState.portNumber);
                            break;
                        case ServerStatusEnum.ShouldGoToProduction:
                            OnServerSelected(prod, ConnectState.portNumber);
                            break;
                        case ServerStatusEnum.ShouldGoToApproval:
                            OnServerSelected(ConnectState.staging, ConnectState.portNumber);
                            break;
                        case ServerStatusEnum.ClientIsOutdated:
                            AccountService.HandleInvalidVersion();
                            break;
                        case ServerStatusEnum.ShouldGoToProductionButIsUnderMaintenance:
                        case ServerStatusEnum.ShouldGoToApprovalButIsUnderMaintenance:
                            ShowMaintenanceDialog();
                            break;
                    }
                })
                .Build());
        }

        public static void ShowMaintenanceDialog()
        {
            UIService.OpenDialog(new OpenDialogVO(PELSALIA.AoK.Generated.ScreenIdentifierType.MaintenanceDialogIdentifier, new MaintenanceDialogProperties(), DialogPriority.Foreground));
            // Chat is also disconnected when the maintenance dialog opens.
            ChatService.Disconnect();
        }
    }
}
