/*
 * Dialog shown after a tutorial, with paged speech-bubble text, a title and a character sprite
 * taken from TutorialFinishDialogDefinition. Its confirm button closes the dialog.
 */
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    /// <summary>
    /// This dialog is shown after a tutorial was executed
    /// </summary>
    public class TutorialFinishDialog : ADialogView<TutorialFinishProperties>
    {
        [UnityEngine.SerializeField]
        private PageableTextWidget speechBubbleText;
        [UnityEngine.SerializeField]
        private Button confirmButton;
        [UnityEngine.SerializeField]
        private Image characterImages;

        protected override void DialogLoad()
        {
            // Definition must be a TutorialFinishDialogDefinition; the sprite is set once per
            // load.
            var defintion = (TutorialFinishDialogDefinition)this.Definition;
            speechBubbleText.Init();
            characterImages.sprite = defintion.characterSprite;
            characterImages.enabled = true;
        }

        protected override void DialogUnload()
        {
            speechBubbleText.Dispose();
        }

        protected override void DialogShow()
        {
            // Added on show and removed on hide, so repeated show cycles never stack CloseDialog
            // calls.
            confirmButton.onClick.AddListener(this.CloseDialog);
        }

        protected override void DialogHide()
        {
            confirmButton.onClick.RemoveListener(this.CloseDialog);
        }

        protected override void PropertiesUpdated(TutorialFinishProperties newProperties)
        {
            this.speechBubbleText.SetText(newProperties.SpeechBubbleText);
            // New text starts again from its first page.
            this.speechBubbleText.ResetPaging();
            this.SetTitleText(newProperties.HeaderText);
        }
    }
}
