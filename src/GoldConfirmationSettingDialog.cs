/*
 * Edits the gold-confirmation value held by BalancingDataService, where int.MaxValue stands for
 * off. DialogShow loads the stored value into displayedValue. The on and off buttons and the input
 * field change only that field, and UpdateDisplay redraws everything from it. The confirm button
 * is the only path that writes the value back, and it then closes the dialog.
 */
using PELSALIA.AoK.Generated;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Core.Localization;

namespace PELSALIA.AoK
{
    public class GoldConfirmationSettingDialog : ADialogView
    {
        [SerializeField] private Button onButtonArea;
        [SerializeField] private Button offButtonArea;
        [SerializeField] private TMP_InputField onInputArea;
        [SerializeField] private Image onBackgrund;
        [SerializeField] private Image offBackground;
        [SerializeField] private Image onCheckmark;
        [SerializeField] private Image offCheckmark;
        [SerializeField] private Sprite onBackgroundSprite;
        [SerializeField] private Sprite offBackgroundSprite;
        [SerializeField] private TMP_Text selectionDescriptionTextfield;
        [SerializeField, LocalizedString] private string onTextId;
        [SerializeField, LocalizedString] private string offTextId;
        [SerializeField] private Button confirmButton;

        #region private fields and properties region

        /// <summary>
        /// int.MaxValue means off; any other value means on and is the amount shown.
        /// </summary>
        private int displayedValue;

        #endregion

        #region overwritten methods and properties region

        protected override void DialogLoad()
        {
        }

        protected override void DialogUnload()
        {
            ;
        }

        protected override void DialogShow()
        {
            onButtonArea.onClick.AddListener(OnButtonClicked);
            offButtonArea.onClick.AddListener(OffButtonClicked);
            onInputArea.onEndEdit.AddListener(OnInputEnd);
            confirmButton.onClick.AddListener(OnConfirmationClicked);

            displayedValue = BalancingDataService.GoldConfirmationValue;
            UpdateDisplay();
        }


        protected override void DialogHide()
        {
            onButtonArea.onClick.RemoveListener(OnButtonClicked);
            offButtonArea.onClick.RemoveListener(OffButtonClicked);
            onInputArea.onEndEdit.RemoveListener(OnInputEnd);
            confirmButton.onClick.RemoveListener(OnConfirmationClicked);
        }

        #endregion

        #region private methods region

        private void UpdateDisplay()
        {
            // In the off state the two background sprites swap, so onBackgroundSprite always marks
            // the selected option; the input field is also cleared.
            if (displayedValue == int.MaxValue)
            {
                onBackgrund.sprite = offBackgroundSprite;
                offBackground.sprite = onBackgroundSprite;
                onCheckmark.enabled = false;
                offCheckmark.enabled = true;

                selectionDescriptionTextfield.text = Localize.Text(offTextId);
                onInputArea.text = string.Empty;
                return;
            }

            onBackgrund.sprite = onBackgroundSprite;
            offBackground.sprite = offBackgroundSprite;
            onCheckmark.enabled = true;
            offCheckmark.enabled = false;

            // Localize.Number formats the value before it is handed to Localize.Text together with
            // onTextId.
            selectionDescriptionTextfield.text = Localize.Text(onTextId, Localize.Number(displayedValue));
            onInputArea.text = displayedValue.ToString();
        }

        private void OnButtonClicked()
        {
            // This only leaves the off state; if the value is already on, the current amount is
            // kept instead of resetting to minGoldForConfirmation.
            if (displayedValue == int.MaxValue)
            {
                displayedValue = BalancingDataService.Constants.minGoldForConfirmation;
                UpdateDisplay();
            }
        }

        private void OffButtonClicked()
        {
            displayedValue = int.MaxValue;
            UpdateDisplay();
        }

        private void OnInputEnd(string arg0)
        {
            // An empty field changes nothing, which also keeps the off state after UpdateDisplay
            // has cleared the field.
            if (string.IsNullOrEmpty(arg0))
            {
                return;
            }

            // Non-numeric or non-positive input keeps the old value, and UpdateDisplay then
            // rewrites the field with it. With 500 shown, typing abc or 0 reverts to 500, while
            // 2500 is accepted. Typing 2147483647 equals int.MaxValue and so switches to off.
            displayedValue = int.TryParse(arg0, out var value) && value > 0 ? value : displayedValue;
            UpdateDisplay();
        }

        private void OnConfirmationClicked()
        {
            // Edits are stored only here; DialogShow reloads the stored value, so closing any
            // other way discards them.
            BalancingDataService.SetGoldConfirmationValue(displayedValue);
            CloseDialog();
        }

        #endregion
    }
}
