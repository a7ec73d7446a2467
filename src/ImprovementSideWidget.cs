/*
 * Drives the detail panel for one improvement. The caller gets the single DataLinkVO from Init,
 * fills its fields and then calls UpdateView, which starts the icon load and switches between
 * three layouts: completed, locked because the building level is too low, and purchasable with a
 * list of costs. A buy click reports through the callback whether the building must be upgraded
 * first, using the flag UpdateView last set. Dispose removes the button listener and callback that
 * Init added.
 */
namespace PELSALIA.AoK
{
    using Core.Localization;
    using Generated.Balancing;
    using System;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    [Serializable]
    public class ImprovementSideWidget
    {
        /// <summary>
        /// Plain input values for UpdateView; the widget keeps one instance and reads whatever the
        /// caller last wrote into it.
        /// </summary>
        public class DataLinkVO
        {
            public int CurrentLevel;
            public int MaxLevel;

            public string IconName;

            public string TitleText;
            public string DescText;
            public string CurrentBuffValueText;
            public string NextBuffValueText;

            public int RequiredBuildingLevel;
            public int CurrentBuildingLevel;
            /// <summary>
            /// One cost per requirement row; rows beyond the cost count are hidden and costs beyond
            /// the row count are not shown.
            /// </summary>
            public costType[] NextLevelCosts;
        }

        #region Fields

        [Header("Info Area")]
        [SerializeField]
        private Image bookInfoImage;
        [SerializeField]
        private TMP_Text bookTitleTextfield;
        [SerializeField]
        private TMP_Text bookDescriptionTextfield;
        [SerializeField]
        private Image completeBackgroundImage;

        [Header("Completed Stage Area")]
        [SerializeField]
        private GameObject completedStageInfo;
        [SerializeField]
        private Image completeBookInfoImage;
        [SerializeField]
        private TMP_Text completedBonusTextfield;

        [Header("Next Stage Area")]
        [SerializeField]
        private GameObject nextStageInfo;
        [SerializeField]
        private Image currentBookInfoImage;
        [SerializeField]
        private Image nextBookInfoImage;
        [SerializeField]
        private TMP_Text currentBonusTextfield;
        [SerializeField]
        private TMP_Text nextBonusTextfield;
        [SerializeField]
        private GameObject nextLockGameObject;
        [SerializeField]
        private GameObject nextBookIconGameObject;
        [SerializeField]
        private GameObject nextBookPlusIconGameObject;


        [Header("Requirements Area")]
        [SerializeField]
        private AttributeWidget[] requirementAttributes;
        [SerializeField]
        private GameObject requirementsGameObject;
        [SerializeField]
        private GameObject[] requirementsCellCheckmarkGameObjects;
        [SerializeField]
        private GameObject decoGameObject;
        [SerializeField]
        private GameObject unlockMessageGameObject;
        [SerializeField]
        private TMP_Text unlockMessageTextfield;

        [Header("Button Area")]
        [SerializeField]
        private GameObject buyButtonGameObject;
        [SerializeField]
        private Button buyButton;
        [SerializeField]
        private TMP_Text buyButtonTextfield;
        [SerializeField]
        private GameObject limitReachedMessageGameObject;

        /// <summary>
        /// Localization keys resolved through Localize.Text; the unlock message key takes the
        /// required building level as an argument.
        /// </summary>
        [Header("TextIds"), SerializeField, LocalizedString]
        private string buyTextId;
        [SerializeField, LocalizedString]
        private string upgradeTextId;
        [SerializeField, LocalizedString]
        private string unlockMessageTextId;


        #endregion

        private Action<bool> OnClickCallback;
        /// <summary>
        /// Name of the icon UpdateView asked for last, so OnResourceIconLoaded can drop sprites
        /// from earlier requests.
        /// </summary>
        private string currentRequestedIconName;
        /// <summary>
        /// Readonly, so the reference returned by Init stays valid for the widget's whole lifetime.
        /// </summary>
        private readonly DataLinkVO dataLink = new DataLinkVO();
        /// <summary>
        /// Set by UpdateView and read when the buy button is clicked, so it reflects the last
        /// rendered state.
        /// </summary>
        private bool upgradeNeeded;

        #region WidgetSpecific

        /// <summary>
        /// Returns the shared DataLinkVO for the caller to fill before UpdateView; Dispose undoes
        /// the listener added here.
        /// </summary>
        public DataLinkVO Init(Action<bool> onClickCallback)
        {
            buyButton.onClick.AddListener(OnBuyClicked);
            OnClickCallback = onClickCallback;

            buyButton.enabled = true;

            return dataLink;
        }

        public void Dispose()
        {
            OnClickCallback = null;

            buyButton.onClick.RemoveListener(OnBuyClicked);
        }

        public void UpdateView()
        {
            // Recorded before the request so the load callback can tell if a newer request
            // replaced it.
            currentRequestedIconName = dataLink.IconName;
            AssetBundleService.Get<Sprite>(currentRequestedIconName).Then(OnResourceIconLoaded, OnResourceIconFailed);
            bookTitleTextfield.text = dataLink.TitleText;
            bookDescriptionTextfield.text = dataLink.DescText;

            // Needs exact equality: a current level above MaxLevel takes the next-stage branch.
            if (dataLink.CurrentLevel == dataLink.MaxLevel)
            {
                nextStageInfo.SetActive(false);
                completedStageInfo.SetActive(true);

                completeBackgroundImage.enabled = true;

                completedBonusTextfield.text = dataLink.CurrentBuffValueText;

                requirementsGameObject.SetActive(false);
                decoGameObject.SetActive(true);

                unlockMessageGameObject.SetActive(false);

                buyButtonGameObject.SetActive(false);
                limitReachedMessageGameObject.SetActive(true);
            }

            else
            {
                completedStageInfo.SetActive(false);
                nextStageInfo.SetActive(true);
                completeBackgroundImage.enabled = false;

                decoGameObject.SetActive(false);

                buyButtonGameObject.SetActive(true);
                limitReachedMessageGameObject.SetActive(false);


                currentBonusTextfield.text = dataLink.CurrentBuffValueText;
                // Locks the next stage while the building is too low, e.g. required 4 and current
                // 3; with 4 and 4 the costs are shown.
                if (dataLink.RequiredBuildingLevel > dataLink.CurrentBuildingLevel)
                {
                    upgradeNeeded = true;

                    requirementsGameObject.SetActive(false);
                    unlockMessageGameObject.SetActive(true);

                    nextBonusTextfield.enabled = false;
                    nextBookInfoImage.enabled = false;
                    nextLockGameObject.SetActive(true);
                    nextBookIconGameObject.SetActive(false);
                    nextBookPlusIconGameObject.SetActive(false);

                    // The required level is passed as the message's format argument.
                    unlockMessageTextfield.text = Localize.Text(unlockMessageTextId, dataLink.RequiredBuildingLevel);

                    // The button text switches to the upgrade key, matching the upgradeNeeded flag
                    // sent on click.
                    buyButtonTextfield.text = Localize.Text(upgradeTextId);
                }

                else
                {
                    upgradeNeeded = false;

                    requirementsGameObject.SetActive(true);
                    unlockMessageGameObject.SetActive(false);

                    nextBonusTextfield.enabled = true;
                    nextBookInfoImage.enabled = true;
                    nextLockGameObject.SetActive(false);
                    nextBookIconGameObject.SetActive(true);
                    nextBookPlusIconGameObject.SetActive(true);

                    buyButtonTextfield.text = Localize.Text(buyTextId);

                    nextBonusTextfield.text = dataLink.NextBuffValueText;

                    int totalArrayLengthNeeded = requirementAttributes.Length;
                    // Last valid cost index, e.g. 3 costs give 2, so with 5 rows, rows 3 and 4 are
                    // hidden; an empty cost array gives -1 and hides all rows.
                    int requirementsLength = dataLink.NextLevelCosts.Length - 1;

                    for (int i = 0; i < totalArrayLengthNeeded; i++)
                    {
                        if (i > requirementsLength)
                        {
                            requirementAttributes[i].SetActive(false);
                        }

                        else
                        {
                            var requirement = dataLink.NextLevelCosts[i];
                            string icon = FarmAssetConfiguration.GetResourceNameFromId(requirement.resourceId);
                            string plainValue;

                            long playerHasValue = PlayerInventoryService.GetValue((ResourcesType)requirement.resourceId);
                            // Flour and Logs show only the required amount; every other resource
                            // shows the held amount against the required one.
                            if(requirement.resourceId == (int)ResourcesType.Flour || requirement.resourceId == (int)ResourcesType.Logs)
                            {
                                plainValue = Localize.Number(requirement.amount);

                            }
                            else
                            {
                                plainValue = Localize.Text("value_proportional_value", Localize.Number(playerHasValue), Localize.Number(requirement.amount));

                            }
                            // The positive material marks a cost the player can pay, e.g. holding
                            // 120 against 100, and the negative one marks a shortfall.
                            Material material = playerHasValue >= requirement.amount ? Configurations.FarmAssetConfiguration.PositiveArialMaterial : Configurations.FarmAssetConfiguration.NegativeArialMaterial;
                            // The description comes from the resource's balancing entry, looked up
                            // by the same id as the cost.
                            string desc = Localize.Text(BalancingDataService.GetBalancingData<resourceType>(requirement.resourceId).descLocakey);


                            requirementAttributes[i].Setup(icon, plainValue, material, desc);
                            // Uses the same comparison as the material, so the checkmark and text
                            // colour always agree.
                            requirementsCellCheckmarkGameObjects[i].SetActive(playerHasValue >= requirement.amount);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A sprite whose name differs from the latest requested name is ignored, so a slow earlier
        /// load cannot overwrite a newer icon.
        /// </summary>
        private void OnResourceIconLoaded(Sprite sprite)
        {
            if (sprite.name == currentRequestedIconName)
            {
                bookInfoImage.sprite = sprite;
                bookInfoImage.enabled = true;

                completeBookInfoImage.sprite = sprite;
                completeBookInfoImage.enabled = true;

                currentBookInfoImage.sprite = sprite;
                currentBookInfoImage.enabled = true;
                nextBookInfoImage.sprite = sprite;
                nextBookInfoImage.enabled = true;
            }
        }

        /// <summary>
        /// No name check here: any failed request clears all four icon images, even one that is no
        /// longer current.
        /// </summary>
        private void OnResourceIconFailed(Exception exception)
        {
            bookInfoImage.enabled = false;
            bookInfoImage.sprite = null;

            completeBookInfoImage.enabled = false;
            completeBookInfoImage.sprite = null;

            currentBookInfoImage.enabled = false;
            currentBookInfoImage.sprite = null;
            nextBookInfoImage.enabled = false;
            nextBookInfoImage.sprite = null;
        }

        /// <summary>
        /// Passes the flag so the callback can tell an upgrade click from a purchase click.
        /// </summary>
        private void OnBuyClicked()
        {
            OnClickCallback.Dispatch(upgradeNeeded);
        }

        /// <summary>
        /// Returns the Button Positions
        /// </summary>
        /// <returns></returns>
        public Vector3 GetBuyButtonPosition()
        {
            return buyButton.transform.position;
        }

        /// <summary>
        /// Write-only; it toggles the Button component itself rather than its interactable state.
        /// </summary>
        public bool BuyButtonEnalbed
        {
            set
            {
                buyButton.enabled = value;
            }
        }

        #endregion
    }
}
