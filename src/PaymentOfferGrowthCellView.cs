/*
 * Cell view for one gold growth package. It shows the resource reward and the required level, and
 * shows the package state (ready to collect, unavailable, or collected) by toggling two buttons
 * and a set of marker objects. Clicks read the cell's current entry from the base class's data
 * set. A ready package the player owns is claimed through a server action that marks the entry
 * collected when the server answers; in every other case a tooltip explains why collecting is not
 * possible.
 */
using PELSALIA.AoK.Generated.Protobuf;
using Core.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    public class PaymentOfferGrowthCellView : AEnhancedScrollerCellView<GoldGrowthCollectPackageVO>
    {
        /// <summary>
        /// Each collect claims exactly one package.
        /// </summary>
        private const int kAmountOfPackagesToBuy = 1;
        
        [SerializeField] private RewardWidget rewardWidget;
        [SerializeField] private TMP_Text levelRequired;
        [SerializeField] private Button collectAvailableButton;
        [SerializeField] private Button collectUnavailableObject;
        [SerializeField] private GameObject[] packageCollectedObjects;
        
        /// <summary>
        /// Listeners are added in Start and removed in OnDestroy, so they live exactly as long as
        /// the cell.
        /// </summary>
        private void Start()
        {
            collectAvailableButton.onClick.AddListener(OnCollectButtonClicked);
            collectUnavailableObject.onClick.AddListener(OnCollectUnavailableButtonClicked);
        }

        private void OnDestroy()
        {
            collectAvailableButton.onClick.RemoveListener(OnCollectButtonClicked);
            collectUnavailableObject.onClick.RemoveListener(OnCollectUnavailableButtonClicked);
        }

        protected override void ApplyDataEntry(GoldGrowthCollectPackageVO dataEntry, int index)
        {
            // A null entry blanks the text and hides both buttons and all collected markers.
            if (dataEntry == null)
            {
                rewardWidget.Clear();
                levelRequired.text = string.Empty;
                collectAvailableButton.gameObject.Enable(false);
                collectUnavailableObject.Enable(false);
                foreach (var obj in packageCollectedObjects)
                {
                    obj.Enable(false);
                }
                return;
            }
            
            rewardWidget.Setup(dataEntry.ResourceIconName, null, Localize.Number(dataEntry.ResourceAmount, 0)); 
            levelRequired.text = Localize.Text("reachLevelX", dataEntry.RequiredLevel);
            
            SetUpButtonVisibility(dataEntry.Status);
        }

        private void SetUpButtonVisibility(GoldGrowthCollectPackageVO.CollectedStatus dataEntryStatus)
        {
            // Each state turns on exactly one group: the collect button, the unavailable button,
            // or the collected markers.
            collectAvailableButton.gameObject.Enable(dataEntryStatus == GoldGrowthCollectPackageVO.CollectedStatus.ReadyToCollect);
            collectUnavailableObject.gameObject.Enable(dataEntryStatus == GoldGrowthCollectPackageVO.CollectedStatus.UnavailableToCollect);
            var custompackageCollectedState = dataEntryStatus == GoldGrowthCollectPackageVO.CollectedStatus.Collected;
            foreach (var obj in packageCollectedObjects)
            {
                obj.Enable(custompackageCollectedState);
            }
        }

        private void OnCollectButtonClicked()
        {
            var currentPackageData = GetCurrentPackageVo();
            if (currentPackageData == null)
            {
                return;
            }

            // Ownership is checked before the request, and a non-owner gets a tooltip instead.
            if (currentPackageData.DoesPlayerOwnOffer)
            {
                BuyPackageServerAction.Send(currentPackageData.PackageId, kAmountOfPackagesToBuy, () =>
                {
                    // The entry is fetched again inside the callback rather than captured, so the
                    // update applies to whatever entry the cell holds when the server answers.
                    // With no entry it does nothing.
                    var currentPackageDataRefetch = GetCurrentPackageVo();
                    if (currentPackageDataRefetch == null)
                    {
                        return;
                    }
                    currentPackageDataRefetch.Status = GoldGrowthCollectPackageVO.CollectedStatus.Collected;
                    // WasUpdated together with RefreshCellView makes the cell redraw with the
                    // collected markers.
                    currentPackageDataRefetch.WasUpdated = true;
                    RefreshCellView();
                });
            }
            else
            {
                TooltipService.DropTooltip(Localize.Text("floatingText_collectAfterPurchase"), collectAvailableButton.transform.position, FarmSpaceType.Screenspace);
            }
        }

        private void OnCollectUnavailableButtonClicked()
        {
            var currentPackageData = GetCurrentPackageVo();
            if (currentPackageData == null)
            {
                return;
            }
            
            // An owner is told the required level, while a non-owner is told to purchase first.
            // That tooltip is placed at the collect button's position.
            if (currentPackageData.DoesPlayerOwnOffer)
            {
                TooltipService.DropTooltip(Localize.Text("floatingText_levelCap", currentPackageData.RequiredLevel), collectUnavailableObject.transform.position, FarmSpaceType.Screenspace);
            }
            else
            {
                TooltipService.DropTooltip(Localize.Text("floatingText_collectAfterPurchase"), collectAvailableButton.transform.position, FarmSpaceType.Screenspace);
            }
        }

        /// <summary>
        /// A cell shows a single entry, so the first element of oldDataSet is taken. It returns
        /// null for a missing or empty set.
        /// </summary>
        private GoldGrowthCollectPackageVO GetCurrentPackageVo()
        {
            var data = oldDataSet;
            
            if (data != null && data.Length > 0)
            {
                return data[0];
            }

            return null;
        }
    }
}
