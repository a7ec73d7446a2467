/*
 * Lets the player pick an amount of one resource to donate toward a target and sends it to the
 * server. The slider's range is limited to what the player owns and what is still needed. Each
 * donation updates the dialog through the server action's callback, which rebuilds the properties
 * with the new paid total. The dialog closes once the target is reached.
 */
using UnityEngine;
using UnityEngine.UI;
using Core.Localization;

namespace PELSALIA.AoK
{
    using Balancing = PELSALIA.AoK.Generated.Balancing;

    public class DonateDialog : ADialogView<DonateDialogProperties> 
    {
        [SerializeField]
        private AttributeWidget resourceDisplay;

        [SerializeField]
        private TMPro.TMP_Text resourceAmountText;

        [SerializeField]
        private TMPro.TMP_Text selectedAmountText;

        [SerializeField]
        private Slider selectionSlider;

        [SerializeField]
        private Button donateButton;

        [SerializeField]
        private InteractableWidget greyOutDonateButton;

        private ISelectValueWidget selectValueWidget;

        private Balancing.ResourcesType currentResource;

        protected override void DialogLoad()
        {
            // The widget is created at load because DialogShow subscribes to it and
            // PropertiesUpdated calls Setup on it.
            InitSelectValueWidget();
        }

        private void InitSelectValueWidget()
        {
            var sliderSelectValueWidget = new BasicSelectValueWidget().AddSlider(selectionSlider);
            selectValueWidget = sliderSelectValueWidget.AddTextField(selectedAmountText);
        }

        protected override void DialogUnload()
        {
            selectValueWidget?.Destroy();
        }

        protected override void DialogShow()
        {
            donateButton.onClick.AddListener(OnDonateButtonClicked);
            selectValueWidget.ValueChanged += OnSelectedValueChanged;
        }

        protected override void DialogHide()
        {
            donateButton.onClick.RemoveListener(OnDonateButtonClicked);
            selectValueWidget.ValueChanged -= OnSelectedValueChanged;
        }

        private void OnSelectedValueChanged(SelectedValueChangedVO selectedValueChangedVO)
        {
            // The label shows the amount paid plus the current selection against the target.
            resourceAmountText.text = Localize.Number(oldProperties.PaidResourcesAmount + selectValueWidget.SelectedValue) + "/" + Localize.Number(oldProperties.NeededResourcesAmount);
        }

        protected override void PropertiesUpdated(DonateDialogProperties newProperties)
        {
            var resourceData = BalancingDataService.GetBalancingData<Balancing.resourceType>((int)newProperties.ResourceType);
            currentResource = newProperties.ResourceType;
            resourceDisplay.Setup(newProperties.ResourceSpriteName, Localize.Text(resourceData.locaKey));

            var hasResources = PlayerInventoryService.GetValue(newProperties.ResourceType);
            // The upper bound is the smaller of owned and still needed. With 100 needed and 40
            // paid, owning 25 gives 25 and owning 80 gives 60.
            var maxSelect = hasResources < (newProperties.NeededResourcesAmount - newProperties.PaidResourcesAmount) ? hasResources : newProperties.NeededResourcesAmount - newProperties.PaidResourcesAmount;
            selectValueWidget.Setup(0, maxSelect, 0);

            resourceAmountText.text = Localize.Number(newProperties.PaidResourcesAmount + selectValueWidget.SelectedValue) + "/" + Localize.Number(newProperties.NeededResourcesAmount);

            // Nothing can be selected when the player owns none or the target is already met, so
            // the button is greyed out.
            greyOutDonateButton.SetInteractable(maxSelect > 0);
            donateButton.interactable = maxSelect > 0;
        }

        private void OnDonateButtonClicked()
        {
            DonateResourcesServerAction.Send(PlayerService.MyPlayerId, (int)currentResource, (int)selectValueWidget.SelectedValue, OnResourcesDonated);
        }

        /// <summary>
        /// Called by the server action's prediction with the donated amount, and again with the
        /// negated amount if the donation is rolled back.
        /// </summary>
        private void OnResourcesDonated(int amount)
        {
            // With 100 needed and 40 paid, donating 60 or more closes the dialog.
            if (oldProperties.PaidResourcesAmount + amount >= oldProperties.NeededResourcesAmount)
            {
                CloseDialog();
                return;
            }

            // Otherwise the properties are replaced: 40 paid plus 25 donated gives 65, and
            // PropertiesUpdated recomputes the slider range from that.
            var addPaidAmountProperties = new DonateDialogProperties(oldProperties.ResourceType, oldProperties.ResourceSpriteName, oldProperties.NeededResourcesAmount, oldProperties.PaidResourcesAmount + amount);
            SetNewProperties(addPaidAmountProperties);
        }
    }
}
