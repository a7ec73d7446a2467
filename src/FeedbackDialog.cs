using Core.Localization;

using System;

using PELSALIA.AoK.Generated;


using TMPro;

using UnityEngine;

using UnityEngine.Events;

using UnityEngine.UI;



namespace PELSALIA.AoK

{

    /// <summary>
    /// The dialog lets the player send trimmed free text through Tracking. Send stays disabled
    /// until the text has a non-whitespace character.
    /// </summary>
    public class FeedbackDialog : ADialogView

    {

        [SerializeField]

        private Button sendButton;



        [SerializeField]

        private TMP_Text sendButtonTextfield;



        [SerializeField]

        private TMP_InputField inputText;



        [SerializeField]

        private TMP_Text remainingCharactersText;



        [SerializeField]

        private int maxFeedbackCharacters;



        [SerializeField]

        private TMP_Text playerIdField;



        private Material buttonOriginalMaterial;



        // we need to re-declare overrides from our ScriptableObject Base class, so we can take care of

        // callback subscription and execution will all the needed logic per dialog

        /// <summary>

        /// Equivalent of Unitys OnEnable message.

        /// </summary>

        protected override void DialogLoad()

        {

            sendButton.onClick.AddListener(OnSendClicked);

            inputText.onValueChanged.AddListener(OnTextChanged);

            // The material is captured on load so it can be restored once the button becomes
            // active again after showing the deactivated look.
            buttonOriginalMaterial = sendButtonTextfield.fontSharedMaterial;

        }



        /// <summary>

        /// Equivalent of Unitys OnDisable message.

        /// </summary>

        protected override void DialogUnload()

        {

            sendButton.onClick.RemoveListener(OnSendClicked);

            inputText.onValueChanged.RemoveListener(OnTextChanged);

            buttonOriginalMaterial = null;

        }



        /// <summary>

        /// Called after DialogLoad, resets all elements.

        /// </summary>

        protected override void DialogShow()

        {

            // Setting the text may raise onValueChanged. The lines after it set the disabled state
            // and the count explicitly either way.
            inputText.text             = String.Empty;

            sendButton.interactable    = false;

            sendButtonTextfield.fontSharedMaterial = Configurations.FarmAssetConfiguration.DeactivatedButtonTextMaterial;

            // Shows the count as current length over limit, for example 0 over
            // maxFeedbackCharacters, which starts at 0.
            remainingCharactersText.text = Localize.Text("value_proportional_value", 0, maxFeedbackCharacters);

            playerIdField.text = "PlayerId: " + PlayerService.MyPlayerId;

        }



        /// <summary>

        /// Called when send button was clicked, sends the feedback input text

        /// </summary>

        private void OnSendClicked()

        {

            // Trimming means whitespace-only input sends nothing and leaves the dialog open.
            var feedbackText = inputText.text.Trim();

            if (string.IsNullOrEmpty(feedbackText))

                return;

            

            Tracking.SendFeedback(feedbackText);

            inputText.text = String.Empty;

            TooltipService.DropTooltip(Localize.Text("floatingText_feedbackSent"), inputText.transform.position, FarmSpaceType.Screenspace);



            CloseDialog();

        }



        /// <summary>

        /// Called when input text was changed, allows sending the feedback only if it is not empty,

        /// displays the description of the input bar

        /// </summary>

        private void OnTextChanged(string text)

        {

            // This guards against a null value so that Trim below cannot throw.
            if (text == null)

            {

                text = string.Empty;

            }

            
            // Interactability uses the trimmed text, but the counter shows the raw length
            // including spaces. For example, "  hi " counts as 5.
            sendButton.interactable        = !string.IsNullOrEmpty(text.Trim());
            sendButtonTextfield.fontSharedMaterial = sendButton.interactable ? buttonOriginalMaterial : Configurations.FarmAssetConfiguration.DeactivatedButtonTextMaterial;
            remainingCharactersText.text   = Localize.Text("value_proportional_value", text.Length, maxFeedbackCharacters);

        }

    }

}
