/*
 * Runs the single socket connection to the game server: setup, connecting and retrying, sending
 * requests and routing incoming messages to server actions. Request gives each action a sequence
 * number and registers it as that number's response handler. When no request slot is free or
 * queueing mode is on, it queues the action instead, and every answered reply calls CheckQueue to
 * send the next queued one. Replies with a non-zero sequence number go to their registered action,
 * which rolls back its prediction on failure; a zero number marks a server push routed by command
 * id. After a disconnect that wasn't asked for, SilentReconnect checks the server status,
 * reconnects, logs in again and resends stashed requests, with state shared through static fields
 * and NetworkModel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.NetworkInformation;
using Core.Commons.Modularity;
using Core;
using Core.Net;
using PELSALIA.AoK.Generated;
using Google.Protobuf;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Ping = System.Net.NetworkInformation.Ping;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Core.Localization;
using Time = UnityEngine.Time;

namespace PELSALIA.AoK
{
    public static class NetworkService
    {
        // Dispatched when the player is disconnected.
        public static event Action Disconnected;

        /// <summary>
        /// Time from Connect to OnConnected, measured by connectionTime.
        /// </summary>
        public static int TimeForLastConnectInMilliseconds { get; private set; }
        /// <summary>
        /// Round-trip time in milliseconds from the last successful PingServer.
        /// </summary>
        public static int LastPingTime { get; private set; }

        private static ISocketService socketService;
        /// <summary>
        /// Shared by every Connect call while the socket is connecting or connected, so callers
        /// await one promise; Reconnect settles it too because it makes no new promise.
        /// </summary>
        private static Promise connectionPromise;
        private static bool isInitialized;
        private static Stopwatch connectionTime;
        /// <summary>
        /// After a maintenance dialog, reconnect attempts are skipped for this many seconds.
        /// </summary>
        private const float kRetrySecondsWhenUnderMaintenance=60;
        /// <summary>
        /// Starts at float.MinValue so the first maintenance check's time difference is huge and
        /// passes.
        /// </summary>
        private static float lastMaintenanceTimestamp = float.MinValue;
        private static readonly MessageParser<Response> responseParser = new MessageParser<Response>(() => new Response());
        private static readonly ScreenIdentifier connectionLostScreenIdentifier = ScreenIdentifierType.ConnectionLostDialogIdentifier;
        private static bool shouldBlockRequests;
        /// <summary>
        /// The last sequence number and command id are kept only to warn when the same sequence
        /// number is sent twice in a row.
        /// </summary>
        private static int lastSentSequenceNumber;
        private static int lastSendCommandId;

        /// <summary>
        /// While true, Request and SendToServer return without doing anything and SilentReconnect
        /// won't start; it is set by a disconnect-by-login or invalid business terms and cleared by
        /// the disconnect dialog's reconnect button.
        /// </summary>
        public static bool ShouldBlockRequests
        {
            private get { return shouldBlockRequests; }
            set { shouldBlockRequests = value; }
        }

        /// <summary>
        /// While true, Request queues actions instead of sending them; Disconnect and
        /// SilentReconnect turn it on and a successful relogin turns it off.
        /// </summary>
        public static bool IsInQueingMode { private get; set; }

        public static int CurrentQueue
        {
            get { return NetworkModel.QueueCount(); }
        }

        public static bool IsInConnectProcess { get; private set; }
        private static bool IsSilentReconnectRunning { get; set; }

        /// <summary>
        /// Connection settings, bindings and requests are reset on every call, but the module
        /// install and socket handler subscriptions run only on the first successful call, so
        /// handlers are never attached twice.
        /// </summary>
        public static IPromise Initialize()
        {
            var promise = new Promise();
            LoadingService.SetCurrentState(InitializationStep.Network);

            NetworkModel.ClearBindings();
            // This calls the model directly, so the cleared actions don't get HandleLostRequest as
            // they do through the private ClearRequests.
            NetworkModel.ClearRequests(true);

            ConnectionSettings.DefaultBufferSize = 65536;
            ConnectionSettings.ConnectTimeout = 5000;
            ConnectionSettings.Reachability = new GameInternetReachabilityProvider();
            ActivateServerSelection();

            if (isInitialized)
            {
                promise.Resolve();
                return promise;
            }

            IModuleManager moduleManager = Modularity.GetModuleManager();
            moduleManager.Install<CoreNetworkModule>();
            moduleManager.InitializeModule<CoreNetworkModule>();

            socketService = Modularity.GetService<ISocketService>();
            // Without the socket service nothing can connect, so setup logs and throws;
            // isInitialized stays false and a later call tries again.
            if (socketService == null)
            {
                string err = "Core init didn't work for " + typeof(ISocketService).Name;
                GGLog.LogError(new NetworkLogVO(2001, err), LogMessageType.Network);
                throw new Exception(err);
            }

            socketService.OnConnectedHandler += OnConnected;
            socketService.OnConnectionFailedHandler += OnConnectionFailed;
            socketService.OnConnectionLostHandler += OnConnectionLost;
            socketService.OnDisconnectedHandler += OnDisconnected;
            socketService.OnMessageReceivedHandler += OnMessageReceived;
            socketService.OnUnsentMessagesHandler += OnMessageSendFailed;

            promise.Resolve();
            isInitialized = true;
            return promise;
        }

        public static Promise Connect(string host, int port)
        {
            // An existing promise is reused when connected (resolved first if still pending) or
            // while connecting; otherwise a fresh attempt starts.
            if (connectionPromise != null)
            {
                if (socketService.status == NetworkStatus.CONNECTED)
                {
                    if (connectionPromise.State != Statuses.Resolved)
                    {
                        connectionPromise.Resolve();
                    }
                    return connectionPromise;
                }

                if (socketService.status == NetworkStatus.CONNECTING)
                {
                    return connectionPromise;
                }
            }

            connectionPromise = new Promise();
            connectionTime = Stopwatch.StartNew();

            NetworkModel.ConnectionAttempt++;
            // Clearing DisconnectWanted lets a later disconnect or lost-connection event start a
            // silent reconnect.
            NetworkModel.DisconnectWanted = false;

            // Host and port are stored for Reconnect, SilentReconnect, PingServer and log entries.
            NetworkModel.LastHost = host;
            NetworkModel.LastPort = port;

            socketService.Connect(host, port);
            return connectionPromise;
        }

        /// <summary>
        /// Retries with the stored host and port and counts the attempt that OnConnectionFailed and
        /// TryReconnectWithServer check against 3; it makes no new promise, so the result still
        /// settles the one from Connect.
        /// </summary>
        private static void Reconnect(bool resetConnectionAttempts = false)
        {
            if (resetConnectionAttempts)
            {
                ResetConnectionAttempts();
            }

            NetworkModel.ConnectionAttempt++;

            if (Status == NetworkStatus.CONNECTED)
            {
                socketService.Disconnect(false);
            }

            socketService.Connect(NetworkModel.LastHost, NetworkModel.LastPort);
        }

        public static void Disconnect(bool terminateWithoutMercy = false, bool clearAlsoResendables = false)
        {
            // Marking the disconnect as wanted stops OnDisconnected and OnConnectionLost from
            // reconnecting, and queueing mode holds back new requests until a relogin.
            NetworkModel.DisconnectWanted = true;
            IsInQueingMode = true;

            socketService.Disconnect(terminateWithoutMercy);

            EndConnectProcess(false);
            // By default resendable requests are kept; the others are dropped and notified as
            // lost.
            ClearRequests(clearAlsoResendables);
        }

        /// <summary>
        /// Sends a request to server.
        /// </summary>
        /// <param name="serverAction">Used to create request command.</param>
        /// <param name="ignoreQueueMode">Should the provided server action be queued or should it be directly sent over the wire.</param>
        public static void Request(IServerAction serverAction, bool ignoreQueueMode = false)
        {
            if (ShouldBlockRequests)
            {
                return;
            }

            int sequenceId;
            // With ignoreQueueMode set, the action gets a sequence number and is sent even when no
            // slot is free or queueing mode is on.
            if (!NetworkModel.IsRequestSlotAvailable || IsInQueingMode)
            {
                // If we are trying to send a re queued request ignore the queue mode parameter and send it no matter if in queue or not.
                if (!ignoreQueueMode)
                {
                    NetworkModel.Enqueue(serverAction);

                    // Log warning when we have more then 20 pending request in queue. Look up what kind of requests are in queue in the log.
                    if (NetworkModel.QueueCount() > 20)
                    {
                        GGLog.LogWarning(string.Format("More then 20 requests in queue! [{0}]", NetworkModel.ListAllQueuedCommandCode()), LogMessageType.Network);
                    }

                    // -1 marks a queued action: its prediction still runs below, but sending waits
                    // for CheckQueue.
                    sequenceId = -1;
                }
                else
                {
                    sequenceId = NetworkModel.GetNextSequenceId();
                    NetworkModel.AddServerResponseHandler(sequenceId, serverAction);
                }
            }
            else
            {
                sequenceId = NetworkModel.GetNextSequenceId();
                NetworkModel.AddServerResponseHandler(sequenceId, serverAction);
            }

            // Prediction starts for sent and queued actions alike, so the local state changes
            // before the server answers.
            serverAction.StartClientSidePrediction();

            if (sequenceId > -1)
            {
                SendToServer(sequenceId, serverAction);
            }
        }

        private static void SendToServer(int sequenceId, IServerAction serverAction)
        {
            if (ShouldBlockRequests)
            {
                return;
            }

            // The action's message is wrapped in a Request envelope with the sequence number; the
            // reply echoes that number, which is how OnServerAnsweredMessage finds the handler.
            IMessage message = serverAction.CreateRequestMessage();

            Request request = new Request
            {
                SequenceNumber = sequenceId,
                Data = message.ToByteString()
            };

            BinaryServerCommand requestCommand = new BinaryServerCommand(serverAction.CommandId, request.ToByteArray());

            // Debug decrease on disappearing commands
            if (lastSentSequenceNumber == request.SequenceNumber)
            {
                GGLog.LogWarning(string.Format("SequenceNumber [{0}] already sent before with commandId [{1}]. Current commandId [{2}]. Queue Count [{3}]",
                    lastSentSequenceNumber, lastSendCommandId, serverAction.CommandId, NetworkModel.QueueCount()), LogMessageType.Network);
            }

            lastSentSequenceNumber = request.SequenceNumber;
            lastSendCommandId = serverAction.CommandId;
            // A lock is added per command id here and removed when the reply for that command
            // arrives.
            LockService.AddLock(serverAction.CommandId);
            socketService.Send(requestCommand);
        }

        public static void RegisterServerActionHandler<T>() where T : IServerAction, new()
        {
            NetworkModel.RegisterServerActionHandler<T>();
        }

        public static void RegisterServerActionHandler<T>(int overwrittenCommandId) where T : IServerAction, new()
        {
            NetworkModel.RegisterServerActionHandler<T>(overwrittenCommandId);
        }

        public static NetworkStatus Status
        {
            get { return socketService?.status ?? NetworkStatus.DISCONNECTED; }
        }

        public static void ClearNetworkBindings()
        {
            NetworkModel.ClearBindings();
            ClearRequests();
        }

        /// <summary>
        /// The model returns the actions it dropped, and each gets HandleLostRequest so it can
        /// react; the flag decides whether resendable ones are dropped too.
        /// </summary>
        private static void ClearRequests(bool clearResendables = true)
        {
            List<IServerAction> unsentRequests = NetworkModel.ClearRequests(clearResendables);

            for (var i = 0; i < unsentRequests.Count; i++)
            {
                unsentRequests[i].HandleLostRequest();
            }
        }

        public static void ResetConnectionAttempts()
        {
            NetworkModel.ConnectionAttempt = 0;
        }

        private static void OnConnected()
        {
            // Only a pending promise is resolved, since Connect may already have resolved it for
            // an open socket.
            TimeForLastConnectInMilliseconds = (int)connectionTime.ElapsedMilliseconds;
            connectionTime.Stop();

            if (connectionPromise.State == Statuses.Pending)
            {
                connectionPromise.Resolve();
            }
        }

        private static void OnMessageReceived(BinaryServerCommand msg)
        {
            Response response = responseParser.ParseFrom(msg.Payload);

            int sequenceNumber = response.SequenceNumber;

            // A sequence number of 0, the protobuf default for an unset field, is treated as a
            // server push rather than a reply.
            if (sequenceNumber == default)
            {
                OnServerPushedMessage(msg, response);
            }
            else
            {
                OnServerAnsweredMessage(msg, sequenceNumber, response);
            }
        }

        private static void OnServerAnsweredMessage(BinaryServerCommand msg, int sequenceNumber, Response response)
        {
            // The handler is removed at once, so a second reply with the same number finds none
            // and is logged as unknown.
            IServerAction serverAction = NetworkModel.GetServerResponseHandler(sequenceNumber);
            NetworkModel.RemoveServerResponseHandler(sequenceNumber);

            // Each reply, even one with an unknown number, lets one queued action be sent.
            CheckQueue();

            if (serverAction == null)
            {
                string error = string.Format("Got response with unknown sequence number: {0} CommandId: {1}", sequenceNumber, msg.CommandID);
                GGLog.LogError(CreateSplunkLog(2003, error), LogMessageType.Network);
                return;
            }

            if (response.StatusCode != StatusCode.Ok)
            {
                // On failure the prediction is rolled back before parsing, so the action reads the
                // error data against restored state before the failure callback fires.
                serverAction.StartRollbackClientSidePrediction();
                serverAction.ParseMessage(response.StatusCode, response.Data);

                serverAction.FailureCallback.Dispatch(response.StatusCode);

                // The general warning is skipped for command 320, for NameInUse and for actions
                // that turn off the general error dialog.
                if (serverAction.CommandId != 320 &&
                    response.StatusCode != StatusCode.NameInUse &&
                    serverAction.ShowGeneralErrorDialog)
                {
                    GGLog.LogWarning(new NetworkLogVO(2010, "Game Server Error: " + response.StatusCode +" Message: " + msg.CommandID), LogMessageType.Network);
                }
            }
            else
            {
                serverAction.ParseMessage(response.StatusCode, response.Data);
                serverAction.SuccessCallback.Dispatch();
            }

            LockService.RemoveLock(msg.CommandID);
        }

        private static void OnServerPushedMessage(BinaryServerCommand msg, Response response)
        {
            // A disconnect caused by another login clears locks, cuts the connection, shows the
            // disconnect dialog and blocks requests until the player confirms a reconnect; chat is
            // disconnected too.
            if (response.StatusCode == StatusCode.DisconnectByLogin)
            {
                LockService.ClearLocks();
                Disconnect(true);
                ShowDisconnectDialog();
                ShouldBlockRequests = true;
                ChatService.Disconnect();
                return;
            }

            // Pushed messages go to the handler registered for their command id.
            IServerAction serverAction = NetworkModel.GetHandler(msg.CommandID);

            if (serverAction != null)
            {
                serverAction.ParseMessage(response.StatusCode, response.Data);
            }
            else
            {
                CommandCode commandId = (CommandCode)msg.CommandID;
                string error = string.Format("Unknown pushed server command: {0}", commandId);
                // An unhandled GrantReward push is logged at normal level; other unknown pushes
                // are logged as warnings.
                if (commandId == CommandCode.GrantReward)
                {
                    GGLog.Log(CreateSplunkLog(2002, error), LogMessageType.Network);
                }
                else
                {
                    GGLog.LogWarning(CreateSplunkLog(2002, error), LogMessageType.Network);
                }
            }
        }

        /// <summary>
        /// Sends at most one queued action per call, with a fresh sequence number and handler
        /// registration.
        /// </summary>
        public static void CheckQueue()
        {
            IServerAction item = NetworkModel.Dequeue();
            if (item != null)
            {
                int sequenceId = NetworkModel.GetNextSequenceId();
                NetworkModel.AddServerResponseHandler(sequenceId, item);
                SendToServer(sequenceId, item);
            }
        }

        private static void ShowDisconnectDialog()
        {
            var properties = new ConfirmationDialogProperties
            {
                HeaderText = Localize.Text("error_disconnected_title"),
                IsCloseButtonVisible = false,
                BodyText = Localize.Text("error_disconnected_desc"),
                ConfirmButtonTextId = Localize.Text("reconnect"),
                IsConfirmButtonClosingDialog = true,
                IsConfirmButtonVisible = true,
                ConfirmAction = () =>
                {
                    // Unblocking before changing app state lets the connect flow send requests
                    // again.
                    ShouldBlockRequests = false;
                    AppStateService.GoToConnectState();
                }
            };

            UIService.OpenDialog(new OpenDialogVO(
                new ScreenIdentifier("ConfirmationDialog", "Disconnected"), properties, DialogPriority.Foreground));
        }

        private static void OnConnectionFailed(ConnectionError error)
        {
            if (connectionTime != null)
            {
                connectionTime.Reset();
            }
            else
            {
                connectionTime = new Stopwatch();
            }

            // The counter goes up in Connect and Reconnect; starting from 0, Connect makes it 1,
            // two failed retries make it 2 and 3, and the third failure shows the dialog and
            // rejects the promise.
            if (NetworkModel.ConnectionAttempt < 3)
            {
                Reconnect();
            }
            else
            {
                GGLog.Log(LogType.Warning, CreateSplunkLog(2004, error.code + ": " + error.message), LogMessageType.Network);

                UIService.OpenDialog(new OpenDialogVO(connectionLostScreenIdentifier, new ConnectionLostDialog.ConnectionLostProperties
                {
                    ForceDisconnect = true
                }, DialogPriority.Foreground));

                connectionPromise.Reject(new Exception(error.code + ": " + error.message));
            }
        }

        private static void OnDisconnected()
        {
            // Only an unwanted disconnect starts a silent reconnect; the Disconnected event fires
            // either way.
            if (!NetworkModel.DisconnectWanted)
            {
                SilentReconnect();
            }
            
            Disconnected?.Dispatch();
        }

        private static void OnConnectionLost()
        {
            // Same rule as OnDisconnected, but no event is sent.
            if (!NetworkModel.DisconnectWanted)
            {
                SilentReconnect();
            }
        }

        private static void OnMessageSendFailed(Queue<BinaryServerCommand> unsentMessages)
        {
            // A failed send ends a running connect process as failed, and during a silent
            // reconnect drops pending non-resendable requests.
            if (IsInConnectProcess)
            {
                EndConnectProcess(false);
            }

            if (IsSilentReconnectRunning)
            {
                ClearRequests(false);
            }
        }

        public static void ActivateServerSelection()
        {
            NetworkModel.ServerSelectionWanted = true;
        }

        public static void DeactivateServerSelection()
        {
            NetworkModel.ServerSelectionWanted = false;
        }

        public static bool IsServerSelectionWanted
        {
            get { return NetworkModel.ServerSelectionWanted; }
        }

        public static string LastHost
        {
            get { return NetworkModel.LastHost; }
        }

        public static int LastPort
        {
            get { return NetworkModel.LastPort; }
        }

        /// <summary>
        /// Adds the last host and port to a network log entry with the given sub-error code.
        /// </summary>
        private static NetworkLogVO CreateSplunkLog(int subError, string errorText)
        {
            return new NetworkLogVO(subError, errorText, NetworkModel.LastHost, NetworkModel.LastPort);
        }

        /// <summary>
        /// Tries to re-connect the tcp connection.
        /// Also shows ingame messages about a disconnect or connection lost.
        /// Also deletes messages from queue. But remembers commands for resent.
        /// </summary>
        public static void SilentReconnect(bool shouldResetAttempts = false)
        {
            // These guards keep a single silent reconnect running and keep it from starting while
            // blocked or during a connect process.
            if (ShouldBlockRequests || IsInConnectProcess || IsSilentReconnectRunning)
            {
                return;
            }

            IsSilentReconnectRunning = true;
            // Queueing mode is turned on before requests are cleared, so requests made during the
            // reconnect wait in the queue instead of being sent.
            IsInQueingMode = true;
            ClearRequests(false);

            if (shouldResetAttempts)
            {
                ResetConnectionAttempts();
            }

            // Locks are cleared because the replies that would remove them won't arrive over the
            // old connection.
            LockService.ClearLocks();
            TryReconnectCheckingMaintenance();
        }

        private static void TryReconnectCheckingMaintenance()
        {
            var now = Time.time;
            // Example: a maintenance dialog shown at 100 s means any call before 160 s returns
            // here without checking the server.
            if ((now - lastMaintenanceTimestamp) < kRetrySecondsWhenUnderMaintenance)
            {
                return;
            }
            
            // A server status check runs as a coroutine first; a network or server error ends the
            // silent reconnect and shows the lost-connection dialog.
            UnityEventHook.StartCoroutine(new ClientGatewayConnectionBuilder()
                .SetOnNetworkError((string errorMessage) =>
                {
                    IsSilentReconnectRunning = false;
                    DisplayLostConnectionDialog();
                })
                .SetOnServerError((long errorCode, string errorMessage) =>
                {
                    IsSilentReconnectRunning = false;
                    DisplayLostConnectionDialog();
                })
                .SetOnResponse((ServerStatusEnum serverStatus) =>
                {
                    switch (serverStatus)
                    {
                        // Unknown and the normal target statuses go on to reconnect; an outdated
                        // client goes to version handling; maintenance shows its dialog and starts
                        // the 60-second window.
                        case ServerStatusEnum.Unknown:
                        case ServerStatusEnum.ShouldGoToProduction:
                        case ServerStatusEnum.ShouldGoToApproval:
                            TryReconnectWithServer();
                            break;
                        case ServerStatusEnum.ClientIsOutdated:
                            CloseReconnectDialog();
                            AccountService.HandleInvalidVersion();
                            IsSilentReconnectRunning = false;
                            break;
                        case ServerStatusEnum.ShouldGoToProductionButIsUnderMaintenance:
                        case ServerStatusEnum.ShouldGoToApprovalButIsUnderMaintenance:
                            CloseReconnectDialog();
                            DisplayMaintenanceDialog();
                            IsSilentReconnectRunning = false;
                            break;
                        default:
                            break;
                    }
                })
                .Build());
        }

        private static void DisplayMaintenanceDialog()
        {
            // The timestamp is what TryReconnectCheckingMaintenance compares against.
            lastMaintenanceTimestamp = Time.time;
            ConnectState.ShowMaintenanceDialog();
        }

        private static void TryReconnectWithServer()
        {
            // Uses the same limit of 3 as OnConnectionFailed, counted over Connect and Reconnect
            // calls.
            if (NetworkModel.ConnectionAttempt < 3)
            {
                AttemptSilentReconnection();
            }
            else
            {
                IsSilentReconnectRunning = false;
                DisplayLostConnectionDialog();
            }
        }

        private static void AttemptSilentReconnection()
        {
            if (ShouldBlockRequests || IsInConnectProcess)
            {
                return;
            }

            // The connect process flag stops a second connect attempt while this one runs.
            StartConnectProcess();

            UpdateReconnectDialogIfOpen();

            // Login runs only after Connect resolves; a rejection from either goes to the error
            // handler below.
            Promise.Sequence(
                    () => Connect(NetworkModel.LastHost, NetworkModel.LastPort),
                    AccountService.Login
                )
                .Then(
                    () =>
                    {
                        ResetConnectionAttempts();
                        // Queueing mode is turned off before stashed requests are re-queued and
                        // CheckQueue sends the first, so new requests after this go out at once.
                        IsInQueingMode = false;
                        NetworkModel.ReQueueStashedRequests();
                        CheckQueue();
                        ChatService.CheckChatStatus();

                        FarmPaymentService.CheckForDataUpdate(forcedUpdate: true);
                        OfferTrackerService.RequestAllRelevantPaymentsMade();
                        
                        CloseReconnectDialog();

                        // Co-op info and invite requests are sent only when the player belongs to
                        // a co-op.
                        if (CoopService.PlayerHasCoop())
                        {
                            CoopInfoServerAction.Send(CoopService.MyCoopId);
                            CoopInviteInfoServerAction.Send(CoopService.MyCoopId, PlayerService.MyPlayerId);
                        }
                        PlayerInviteInfoServerAction.Send();


                        IngameBlogService.CheckBlogVersion(isInitialCheck: false);
                        PendingInventoryInfoServerAction.Send();
                        SubscriptionsService.UpdateSubscriptionOnSilentReconnect();

                        EndConnectProcess(true);
                        IsSilentReconnectRunning = false;
                    },
                    (Exception exception) =>
                    {
                        IsSilentReconnectRunning = false;
                        if (exception is AccountService.LoginException exAsLoginException)
                        {
                            if (exAsLoginException.InvalidBusinessTerms)
                            {
                                // Invalid business terms block all requests.
                                shouldBlockRequests = true;
                                return;
                            }
                            
                            // For a low version or access denied, the handler returns here and
                            // shows no lost-connection dialog.
                            if (exAsLoginException.LowVersionError ||
                                exAsLoginException.AccessDenied)
                            {
                                return;
                            }
                        }
                        EndConnectProcess(false);
                        DisplayLostConnectionDialog();
                    }
                );
        }

        private static void CloseReconnectDialog()
        {
            UIService.CloseDialog(connectionLostScreenIdentifier);
        }

        private static void UpdateReconnectDialogIfOpen()
        {
            // The dialog is reopened with the reconnecting flag only if it's already showing, so a
            // silent reconnect doesn't open one on its own.
            if (UIService.IsDialogVisible(connectionLostScreenIdentifier))
            {
                UIService.OpenDialog(new OpenDialogVO(connectionLostScreenIdentifier, new ConnectionLostDialog.ConnectionLostProperties
                {
                    IsReconnecting = true
                }, DialogPriority.Foreground));
            }
        }

        private static void DisplayLostConnectionDialog()
        {
            UIService.OpenDialog(new OpenDialogVO(connectionLostScreenIdentifier, new ConnectionLostDialog.ConnectionLostProperties
            {
                ForceDisconnect = true
            }, DialogPriority.Foreground));
        }

        public static string GetConnectionPromiseState()
        {
            return connectionPromise != null ? connectionPromise.State.ToString() : "No Promise";
        }

        public static IPromise PingServer()
        {
            Promise promise = new Promise();
            Ping ping = new Ping();

            try
            {
                // A synchronous ping with a 1500 ms timeout; if it throws, the promise still
                // resolves and LastPingTime keeps its old value.
                PingReply reply = ping.Send(NetworkModel.LastHost, 1500);

                if (reply != null)
                {
                    LastPingTime = (int)reply.RoundtripTime;
                    promise.Resolve();
                }
            }
            catch (Exception)
            {
                promise.Resolve();
            }

            return promise;
        }

        public static event Action ConnectProcessStarted;
        public static event Action ConnectProcessFailed;
        public static event Action ConnectProcessSucceeded;

        public static void StartConnectProcess()
        {
            // The started event fires only when the flag changes from false to true.
            if (!IsInConnectProcess)
            {
                ConnectProcessStarted.Dispatch();
                IsInConnectProcess = true;
            }
        }

        /// <summary>
        /// Clears the flag and always sends the success or failure event, even if no connect
        /// process was running.
        /// </summary>
        public static void EndConnectProcess(bool success)
        {
            IsInConnectProcess = false;

            if (success)
            {
                ConnectProcessSucceeded.Dispatch();
            }
            else
            {
                ConnectProcessFailed.Dispatch();
            }
        }
    }
}
