/*
 * Drives the co-op help page, which shows the player's loyalty points, a list of helper records
 * with their summed points, and a send button held back by a cooldown. Show attaches the button
 * clicks and service events and pulls the current state, and Hide removes those same
 * subscriptions, so the two are called in pairs. Helper records come from CoopService. When they
 * are stale or missing, the page shows a loading text and sends a server request, and
 * OnHelpPointsUpdated fills the list once CoopService raises HelpPointsUpdated. While a send
 * cooldown runs, the page registers with TimeService for a once-per-second UpdateCall that moves
 * the progress bar.
 */
using System.Collections.Generic;
using Core.Localization;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Implements IUpdate so that TimeService can call UpdateCall each second while SetCooldown has
    /// it registered.
    /// </summary>
    public class CoopHelpContent : ADialogContent, IUpdate
    {
        [Header("Left Space")]
        [SerializeField] private TMP_Text lpTextfield;
        [SerializeField] private Button goToShopButton;

        [Header("Right Space")]
        [SerializeField] private CoopHelpersListController helpersList;
        [SerializeField] private GameObject helpersListGO;
        [SerializeField] private TMP_Text totalPointsTextfield;
        [SerializeField] private Button sendButton;
        [SerializeField] private Button collectButton;
        [SerializeField] private Progressbar sendCooldown;
        [SerializeField] private GameObject sendCooldownGO;

        [Header("Loading")]
        [SerializeField] private TMP_Text loadingTextfield;

        [Header("Floating text")]
        [SerializeField, LocalizedString] private string nothingToCollectTextId;
        [SerializeField, LocalizedString] private string justSentTextId;

        /// <summary>
        /// Set in Load and read by OnGoToShop, which closes the co-op menu and opens the shop.
        /// </summary>
        private ScreenIdentifier ShopScreenId;
        private ScreenIdentifier CoopMenuScreenId;

        /// <summary>
        /// Cached tooltip anchor; a z of zero marks it as not yet computed, see
        /// TooltipPositionCollect.
        /// </summary>
        private Vector3 tooltipPositionCollect;
        private string localizedNothingToCollectString;

        private Vector3 tooltipPositionSend;
        private string localizedJustSentString;

        /// <summary>
        /// Absolute end time of the send cooldown, on the same clock as
        /// TimeUtil.RealTimeSinceStartup, so UpdateCall can derive the remaining seconds each tick.
        /// </summary>
        private float cooldownEndTimestamp;

        /// <summary>
        /// One-time setup: the floating-text strings are localized once here and reused by every
        /// later tooltip, and the cooldown bar is primed with sendingLpCooldown from balancing
        /// data.
        /// </summary>
        public override void Load()
        {
            ShopScreenId = ScreenIdentifierType.ShopDialogIdentifier;
            CoopMenuScreenId = ScreenIdentifierType.CoopMenuDialogIdentifier;

            helpersList.Init();
            localizedNothingToCollectString = Localize.Text(nothingToCollectTextId);
            localizedJustSentString = Localize.Text(justSentTextId);
            sendCooldown.SetProgress(0, BalancingDataService.Constants.sendingLpCooldown, 0);
        }

        public override void Show()
        {
            sendButton.onClick.AddListener(OnSendClicked);
            collectButton.onClick.AddListener(OnCollectClicked);
            goToShopButton.onClick.AddListener(OnGoToShop);

            // These handlers live on static services, so they stay attached until Hide removes
            // them with the same delegates.
            CoopService.HelpPointsUpdated += OnHelpPointsUpdated;
            CoopService.CooldownTimestampChanged += OnSendCooldownChanged;
            PlayerInventoryService.AddResourceChangeListener(ResourcesType.LoyaltyPoints, OnLoyalityPointsChanged);

            // Pulls the current state: the cooldown from the service timestamp, the points from
            // the inventory, then the helper list or a request for it.
            SetCooldown(CoopService.GetCooldownTimestamp());
            UpdateLoyalityPoints();
            CheckHelpersList();
        }

        public override void Hide()
        {
            sendButton.onClick.RemoveListener(OnSendClicked);
            collectButton.onClick.RemoveListener(OnCollectClicked);
            goToShopButton.onClick.RemoveListener(OnGoToShop);

            CoopService.HelpPointsUpdated -= OnHelpPointsUpdated;
            CoopService.CooldownTimestampChanged -= OnSendCooldownChanged;
            PlayerInventoryService.RemoveResourceChangeListener(ResourcesType.LoyaltyPoints, OnLoyalityPointsChanged);
        }

        public override void Unload()
        {
        }

        /// <summary>
        /// Renders cached records only when CoopService reports them up to date and non-null;
        /// otherwise it requests them and leaves the loading text visible. For example, three
        /// records show the list and their sum, while an empty array hides the list and shows a
        /// total of 0.
        /// </summary>
        private void CheckHelpersList()
        {
            if (!CoopService.HelpListUpToDate)
            {
                RequestHelpList();
                return;
            }

            CoopPointsRecord[] records = CoopService.GetPointsRecords();
            if (records == null)
            {
                RequestHelpList();
                return;
            }

            if (records.Length > 0)
            {
                helpersListGO.SetActive(true);
                helpersList.SetData(records);
            }
            else
            {
                helpersListGO.SetActive(false);
            }

            loadingTextfield.enabled = false;
            CalcualteTotalPoints(records);
        }

        /// <summary>
        /// Shows the loading text until OnHelpPointsUpdated hides it; both callback arguments are
        /// passed as null.
        /// </summary>
        private void RequestHelpList()
        {
            loadingTextfield.enabled = true;
            CoopHelpInfoServerAction.Send(null, null);
        }

        /// <summary>
        /// Sums Lp into a long, so large totals do not overflow an int; for example, records with
        /// 120, 80 and 0 give 200. A null or empty list shows 0.
        /// </summary>
        private void CalcualteTotalPoints(IReadOnlyList<CoopPointsRecord> records)
        {
            long helpersLpSum = 0;

            if (records != null && records.Count != 0)
            {
                for (int i = 0; i < records.Count; i++)
                {
                    helpersLpSum += records[i].Lp;
                }
            }

            totalPointsTextfield.text = Localize.Number(helpersLpSum, 0);
        }

        /// <summary>
        /// Remaining time is the end timestamp minus now. With an end of 130 and now at 100, the
        /// remaining 30 hides and disables the send button, shows the bar and registers the update
        /// call. With an end of 90, the remaining −10 restores the button, hides the bar and
        /// unregisters. Exactly zero counts as finished.
        /// </summary>
        private void SetCooldown(float coolDownTimestamp)
        {
            cooldownEndTimestamp = coolDownTimestamp;
            float actualCooldown = coolDownTimestamp - TimeUtil.RealTimeSinceStartup;

            sendButton.gameObject.SetActive(actualCooldown <= 0);
            // Re-enabling is needed because OnSendClicked disables the button at once; it becomes
            // usable again only when SetCooldown runs with an expired cooldown.
            sendButton.enabled = actualCooldown <= 0;
            sendCooldownGO.SetActive(actualCooldown > 0);
            sendCooldown.SetProgress(actualCooldown);

            if (actualCooldown > 0f)
            {
                TimeService.AddUpdateCall(this, UpdateIntervall.EverySecond);
            }

            if (actualCooldown <= 0f)
            {
                TimeService.RemoveUpdateCall(this, UpdateIntervall.EverySecond);
            }
        }

        private void OnSendCooldownChanged(float newTimestamp)
        {
            SetCooldown(newTimestamp);
        }

        /// <summary>
        /// Re-enables the collect button that OnCollectClicked disabled while its request was
        /// pending. A null or empty result hides the list but still sets the total to 0.
        /// </summary>
        private void OnHelpPointsUpdated()
        {
            loadingTextfield.enabled = false;
            collectButton.enabled = true;

            CoopPointsRecord[] records = CoopService.GetPointsRecords();
            if (records == null || records.Length == 0)
            {
                Debug.Log("Helpers list Update - count: null or 0");
                helpersListGO.SetActive(false);
            }
            else
            {
                helpersListGO.SetActive(true);
                helpersList.SetData(records);
                Debug.Log("Helpers list update - count: " + records.Length);
            }

            CalcualteTotalPoints(records);
        }

        /// <summary>
        /// Opens the shop on its loyalty packages tab, closing the co-op menu first.
        /// </summary>
        private void OnGoToShop()
        {
            ShopMenuDialogProperties screenProperties = new ShopMenuDialogProperties
                                                        {
                                                            Tab = FarmManagementTabType.LoyaltyPackages
                                                        };
            UIService.CloseDialog(CoopMenuScreenId);
            UIService.OpenDialog(new OpenDialogVO(ShopScreenId, screenProperties));
        }

        /// <summary>
        /// Sends the collect request only when records exist; otherwise a floating "nothing to
        /// collect" text appears above the button. The button stays disabled until the next
        /// HelpPointsUpdated.
        /// </summary>
        private void OnCollectClicked()
        {
            CoopPointsRecord[] records = CoopService.GetPointsRecords();
            if (records == null || records.Length == 0)
            {
                TooltipService.DropTooltip(localizedNothingToCollectString,
                    TooltipPositionCollect,
                    FarmSpaceType.Screenspace);
            }
            else
            {
                collectButton.enabled = false;
                CollectCoopHelpPointsServerAction.Send();
            }
        }

        /// <summary>
        /// Disables the button and shows the "just sent" text before the server replies; the button
        /// comes back through the cooldown path in SetCooldown.
        /// </summary>
        private void OnSendClicked()
        {
            sendButton.enabled = false;
            TooltipService.DropTooltip(localizedJustSentString, TooltipPositionSend, FarmSpaceType.Screenspace);
            SendCoopHelpServerAction.Send();
        }

        /// <summary>
        /// Computed lazily on first use from the button's world position, with z forced to 1 so
        /// later calls keep the cached value; the button's later movements are not picked up.
        /// </summary>
        private Vector3 TooltipPositionCollect
        {
            get
            {
                if (Mathf.Approximately(tooltipPositionCollect.z, 0))
                {
                    tooltipPositionCollect = collectButton.transform.position;
                    tooltipPositionCollect.z = 1f;
                }

                return tooltipPositionCollect;
            }
        }

        /// <summary>
        /// Same lazy caching as TooltipPositionCollect, anchored on the send button.
        /// </summary>
        private Vector3 TooltipPositionSend
        {
            get
            {
                if (Mathf.Approximately(tooltipPositionSend.z, 0))
                {
                    tooltipPositionSend = sendButton.transform.position;
                    tooltipPositionSend.z = 1f;
                }

                return tooltipPositionSend;
            }
        }

        /// <summary>
        /// While the end time has not passed, the bar gets the remaining seconds. Once it has
        /// passed, SetCooldown runs with the same timestamp, computes a negative remainder,
        /// restores the send button and unregisters this call. For example, with an end of 130, now
        /// at 129.5 gives 0.5, while now at 131 triggers SetCooldown.
        /// </summary>
        public void UpdateCall()
        {
            if (cooldownEndTimestamp >= TimeUtil.RealTimeSinceStartup)
            {
                sendCooldown.SetProgress(cooldownEndTimestamp - TimeUtil.RealTimeSinceStartup);
            }
            else
            {
                SetCooldown(cooldownEndTimestamp);
            }
        }

        /// <summary>
        /// Uses the value delivered by the event rather than reading the inventory again.
        /// </summary>
        private void OnLoyalityPointsChanged(long newValue)
        {
            UpdateLoyalityPoints(newValue);
        }

        /// <summary>
        /// Reads the current balance from the inventory; this overload is used when the page is
        /// shown.
        /// </summary>
        private void UpdateLoyalityPoints()
        {
            lpTextfield.text = Localize.Number(PlayerInventoryService.GetValue(ResourcesType.LoyaltyPoints), 0);
        }

        private void UpdateLoyalityPoints(long amount)
        {
            lpTextfield.text = Localize.Number(amount, 0);
        }
    }
}
