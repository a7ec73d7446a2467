/*
 * Draws one league overview row from a LeagueOverviewCellVO and reports button presses to its
 * owner. ApplyDataEntry sets the medal and background sprites and the league name. It also sets
 * the lit and locked stars, one of three states for each of the free, gold and premium slots, and
 * the selection highlight. Button listeners live from Awake to OnDestroy. Click callbacks are
 * injected through the three setters, and each receives the package id and league level read from
 * the base class's oldDataSet[0].
 */
using UnityEngine;
using UnityEngine.UI;
using Core.Localization;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public class LeagueOverviewCellView : AEnhancedScrollerCellView<LeagueOverviewCellVO>
    {
        [SerializeField] private Image backgroundImage;
        [SerializeField] private Image medalImage;
        [SerializeField] private TMPro.TMP_Text leagueNameTextfield;
        [SerializeField] private GameObject[] activeStars;
        /// <summary>
        /// Shown only for locked league levels; clicking any of them drops the same tooltip.
        /// </summary>
        [SerializeField] private Button[] lockedStars;
        [SerializeField] private GameObject highlightContainer;
        [SerializeField] private ButtonWidget freeButtonWidget;
        [SerializeField] private ButtonWidget goldButtonWidget;
        [SerializeField] private ButtonWidget premiumButtonWidget;
        [SerializeField] private GameObject freeClaimedContainer;
        [SerializeField] private GameObject goldClaimedContainer;
        [SerializeField] private GameObject premiumClaimedContainer;
        [SerializeField] private GameObject freeComingSoonContainer;
        [SerializeField] private GameObject goldComingSoonContainer;
        [SerializeField] private GameObject premiumComingSoonContainer;
        [SerializeField, LocalizedString] private string lockedStarTextId;

        /// <summary>
        /// Set from outside; each is called with the package id first and the league level second.
        /// </summary>
        private System.Action<int, int> freeClicked;
        private System.Action<int, int> goldClicked;
        private System.Action<int, int> premiumClicked;

        protected void Awake()
        {
            freeButtonWidget.AddButtonListener(OnFreeButtonClicked);
            goldButtonWidget.AddButtonListener(OnGoldButtonClicked);
            premiumButtonWidget.AddButtonListener(OnPremiumButtonClicked);
        }

        protected void OnDestroy()
        {
            freeButtonWidget.RemoveButtonListener(OnFreeButtonClicked);
            goldButtonWidget.RemoveButtonListener(OnGoldButtonClicked);
            premiumButtonWidget.RemoveButtonListener(OnPremiumButtonClicked);
        }

        /// <summary>
        /// Clears the highlight on disable, so a re-enabled cell starts unhighlighted until the
        /// next ApplyDataEntry.
        /// </summary>
        private void OnDisable()
        {
            highlightContainer.Enable(false);
        }

        protected override void ApplyDataEntry(LeagueOverviewCellVO dataEntry, int index)
        {
            // Images
            SpriteService.ApplySprite(dataEntry.MedalAssetName, ref medalImage);
            SpriteService.ApplySprite(dataEntry.BackgroundAssetName, ref backgroundImage);

            // Texts
            leagueNameTextfield.text = Localize.Text(dataEntry.LeagueNameTextId);

            // Stars
            SetStarAmount(dataEntry.StarAmount);
            SetStarLocks(dataEntry.IsLeagueLevelLocked);

            // Buttons
            SetButtonStatus(freeButtonWidget, freeClaimedContainer, freeComingSoonContainer, dataEntry.FreePackageId);
            SetButtonStatus(goldButtonWidget, goldClaimedContainer, goldComingSoonContainer, dataEntry.GoldPackageId);
            SetButtonStatus(premiumButtonWidget, premiumClaimedContainer, premiumComingSoonContainer, dataEntry.PremiumOfferId);

            // Container
            highlightContainer.Enable(dataEntry.IsSelected);
        }

        /// <summary>
        /// Lights the first amount stars and hides the rest. Amount 2 with 3 stars lights indices 0
        /// and 1; 0 or less lights none; anything above the array length lights all.
        /// </summary>
        private void SetStarAmount(int amount)
        {
            for (int i = 0; i < activeStars.Length; i++)
            {
                activeStars[i].Enable((i < amount));
            }
        }

        /// <summary>
        /// Each locked apply removes before adding so listeners do not stack; removal when unlocked
        /// drops all of them because the same method is passed.
        /// </summary>
        private void SetStarLocks(bool looked)
        {
            foreach (var star in lockedStars)
            {
                star.gameObject.Enable(looked);

                if (looked)
                {
                    star.onClick.RemoveListener(OnLockedStarClicked);
                    star.onClick.AddListener(OnLockedStarClicked);
                }
                else
                {
                    star.onClick.RemoveListener(OnLockedStarClicked);
                }
            }
        }

        private void OnLockedStarClicked()
        {
            // The tooltip is anchored at the middle locked star: index 1 of three stars, or index
            // 2 of four.
            TooltipService.DropTooltip(Localize.Text(lockedStarTextId), lockedStars[lockedStars.Length/2].transform.position, FarmSpaceType.Screenspace);
        }

        /// <summary>
        /// Exactly one of the three parts shows: id 0 shows coming soon, -1 shows claimed, and any
        /// other id shows the button.
        /// </summary>
        private static void SetButtonStatus(ButtonWidget buttonWidget, GameObject claimedGameObject, GameObject comingSoonGameObject, int packageId)
        {
            buttonWidget.SetActive(packageId != LeagueOverviewCellVO.kDisabledPackageId && packageId != LeagueOverviewCellVO.kAlreadyClaimedPackageId);
            claimedGameObject.Enable(packageId == LeagueOverviewCellVO.kAlreadyClaimedPackageId);
            comingSoonGameObject.SetActive(packageId == LeagueOverviewCellVO.kDisabledPackageId);
        }

        /// <summary>
        /// Each setter replaces any earlier callback for its slot.
        /// </summary>
        public void SetFreeClickedCallback(System.Action<int, int> action)
        {
            freeClicked = action;
        }

        public void SetGoldClickedCallback(System.Action<int, int> action)
        {
            goldClicked = action;
        }

        public void SetPremiumClickedCallback(System.Action<int, int> action)
        {
            premiumClicked = action;
        }

        /// <summary>
        /// Sends this slot's package id and the league level, both read from oldDataSet[0] of the
        /// base class, so the values come from the entry stored there at click time.
        /// </summary>
        private void OnFreeButtonClicked()
        {
            freeClicked.Dispatch(oldDataSet[0].FreePackageId, oldDataSet[0].LeagueLevel);
        }

        private void OnGoldButtonClicked()
        {
            goldClicked.Dispatch(oldDataSet[0].GoldPackageId, oldDataSet[0].LeagueLevel);
        }

        private void OnPremiumButtonClicked()
        {
            premiumClicked.Dispatch(oldDataSet[0].PremiumOfferId, oldDataSet[0].LeagueLevel);
        }
    }
}
