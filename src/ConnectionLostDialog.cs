/*
 * Shows the connection-lost dialog and drives reconnection from it. PropertiesUpdated picks one of
 * three actions from the given properties: a blocking disconnect, a disconnect followed by a
 * silent reconnect, or an immediate silent reconnect. While the dialog is shown, NetworkService
 * connect events keep the retry button and spinner in step with each attempt, and a successful
 * connect closes the dialog. Button listeners are added in DialogLoad and removed in DialogUnload,
 * and network event subscriptions are added in DialogShow and removed in DialogHide.
 */
using Core.Localization;
using TMPro;
using Core.Net;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    public sealed class ConnectionLostDialog : ADialogView<ConnectionLostDialog.ConnectionLostProperties>
    {
        /// <summary>
        /// ConnectionLost dialog properties
        /// </summary>
        public class ConnectionLostProperties : IUIProperties
        {
            /// <summary>
            /// Represents the reason of why a connection was lost.
            /// </summary>
            public string ExceptionMessage;

            /// <summary>
            /// When true, the retry button is disabled with the connecting label, and
            /// PropertiesUpdated starts no silent reconnect of its own.
            /// </summary>
            public bool IsReconnecting;

            /// <summary>
            /// Checked before TimeOutOnLogin, so when both are set the dialog blocks requests and
            /// disconnects without reconnecting.
            /// </summary>
            public bool ForceDisconnect;

            public bool TimeOutOnLogin;
        }

        [SerializeField]
        private TMP_Text reasonTxt;

        [SerializeField]
        private Button retryButton;

        [SerializeField]
        private Button serverSelectionButton;

        [SerializeField]
        private Button skipConnectionButton;

        [SerializeField]
        private TextMeshProUGUI retryButtonText;

        [SerializeField]
        private GameObject spinnerGameObject;

        protected override void DialogLoad()
        {
            retryButton.onClick.AddListener(OnRetryClicked);
            serverSelectionButton.onClick.AddListener(OnServerSelectionClicked);
            skipConnectionButton.onClick.AddListener(OnSkipClicked);

            // Only the retry button starts visible; the other two are wired up but hidden.
            serverSelectionButton.gameObject.SetActive(false);
            skipConnectionButton.gameObject.SetActive(false);

        }

        protected override void DialogShow()
        {
            // Each handler added here is removed in DialogHide, so a hidden dialog no longer
            // reacts to connect attempts.
            NetworkService.ConnectProcessStarted += OnConnectProcessStarted;
            NetworkService.ConnectProcessFailed += OnConnectProcessFailed;
            NetworkService.ConnectProcessSucceeded += OnConnectProcessSucceeded;
        }

        protected override void DialogUnload()
        {
            retryButton.onClick.RemoveListener(OnRetryClicked);
            serverSelectionButton.onClick.RemoveListener(OnServerSelectionClicked);
            skipConnectionButton.onClick.RemoveListener(OnSkipClicked);
        }

        protected override void DialogHide()
        {
            NetworkService.ConnectProcessStarted -= OnConnectProcessStarted;
            NetworkService.ConnectProcessFailed -= OnConnectProcessFailed;
            NetworkService.ConnectProcessSucceeded -= OnConnectProcessSucceeded;
            // Lifts the request block that PropertiesUpdated sets on a forced disconnect, so
            // hiding the dialog never leaves requests blocked.
            NetworkService.ShouldBlockRequests = false;
        }

        protected override void PropertiesUpdated(ConnectionLostProperties newProperties)
        {
            frame.HeaderText.text = Localize.Text("alert_connectionLost_title");
            reasonTxt.text = Localize.Text("alert_connectionLost_desc");

            UpdateRetryButton(newProperties.IsReconnecting);

            // Branch order decides the case: for example, ForceDisconnect false, TimeOutOnLogin
            // true and IsReconnecting true takes the second branch, while all three false takes
            // the last branch and calls SilentReconnect. An active tutorial counts as a forced
            // disconnect.
            if (newProperties.ForceDisconnect || TutorialService.IsTutorialOrTeachingActive) {
                NetworkService.ShouldBlockRequests = true;
                NetworkService.Disconnect();
            }
            else if (newProperties.TimeOutOnLogin) {
                // The reconnect waits for the Disconnected event instead of following
                // Disconnect(true) at once.
                NetworkService.Disconnected += OnNetworkServiceDisconnected;
                NetworkService.Disconnect(true);
            }
            else if (!newProperties.IsReconnecting) {
                NetworkService.SilentReconnect();
            }
        }

        private static void OnNetworkServiceDisconnected()
        {
            // Removes itself first, so each subscription triggers a single silent reconnect.
            NetworkService.Disconnected -= OnNetworkServiceDisconnected;
            NetworkService.SilentReconnect();
        }

        private void UpdateRetryButton(bool isReconnecting)
        {
            retryButton.interactable = !isReconnecting;
            retryButtonText.text = isReconnecting ? Localize.Text("error_connecting_button") : Localize.Text("retry");

            spinnerGameObject.Enable(isReconnecting);
        }

        private void OnSkipClicked()
        {
            AppStateService.GoToIsoGameState();
            CloseDialog();
        }

        private void OnServerSelectionClicked()
        {
            NetworkService.ActivateServerSelection();

            AppStateService.GoToConnectState();
            CloseDialog();
        }

        private void OnRetryClicked()
        {
            Tracking.TrackReconnectClicked();

            NetworkService.ShouldBlockRequests = false;

            // Logging also runs when no runtime configuration is loaded yet.
            if (Configurations.GameRuntimeConfiguration == null || Configurations.GameRuntimeConfiguration.DoRetryLogging) {
                GGLog.LogWarning(new NetworkLogVO(2009, $"Going to Connect State on Retry, socketServiceStatus = {NetworkService.Status}, connectionPromiseState: {NetworkService.GetConnectionPromiseState()}, AppState: {AppStateService.CurrentState()}"), LogMessageType.Network);
            }

            // A second connect process is never started over a running one; in that case the
            // button only switches to its connecting look.
            if (!NetworkService.IsInConnectProcess) {
                TutorialService.SetTutorialType(TutorialType.None);

                NetworkService.StartConnectProcess();
                AppStateService.GoToConnectState();
            }
            else {
                UpdateRetryButton(true);
            }
        }

        private void OnConnectProcessStarted()
        {
            UpdateRetryButton(true);
        }

        private void OnConnectProcessFailed()
        {
            // Re-enables retry so the user can start another attempt after a failure.
            UpdateRetryButton(false);
        }

        private void OnConnectProcessSucceeded()
        {
            CloseDialog();
        }
    }
}
