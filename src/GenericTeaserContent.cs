/*
 * Fills a teaser dialog from GenericTeaserDialogProperties. Each text and image slot is shown with
 * its value, or hidden when the value is null or empty. The lifecycle methods do nothing, so all
 * the work happens when properties are set, and character images are re-anchored once their sprite
 * is applied.
 */
using UnityEngine;
using PELSALIA.AoK;
using TMPro;
using UnityEngine.UI;
namespace PELSALIA.AoK
{
    public class GenericTeaserContent : ADialogContent<GenericTeaserDialogProperties>
    {
        [SerializeField]
        private TMP_Text titleTextField;

        [SerializeField]
        private TMP_Text bodyTextField;

        [SerializeField]
        private Image leftCharacterImage;
        [SerializeField]
        private Image rightCharacterImage;

        [SerializeField]
        private Image centerImage;
        
        [SerializeField]
        private Image textBoxBackgroundImage;
        
        [SerializeField]
        private Image leftDecoImage;
        [SerializeField]
        private Image rightDecoImage;

        [SerializeField]
        private Image bottomLeftDecoImage;
        [SerializeField]
        private Image bottomRightDecoImage;
        [SerializeField]
        private Image bottomMiddleDecoImage;

        [SerializeField]
        private Image unlockImage;
        [SerializeField]
        private TMP_Text unlockTextField;

        [SerializeField]
        private GameObject additionalContentContainer;

        public override void Load()
        {
        }

        public override void Show()
        {
        }

        public override void Hide()
        {
        }

        public override void Unload()
        {
        }

        protected override void PropertiesUpdated(GenericTeaserDialogProperties newProperties)
        {
            SetText(titleTextField, newProperties.TitleText);
            SetText(bodyTextField, newProperties.BodyText);
            SetText(unlockTextField, newProperties.UnlockText);
            // The lock icon appears only together with unlock text, so both show or hide together.
            SetImage(unlockImage, string.IsNullOrEmpty(newProperties.UnlockText) ? null : "LockIcn");

            SetImage(centerImage, newProperties.TopCenterImage);
            // The callback runs after SpriteService applies the sprite, so the anchoring uses the
            // image's size after the sprite is set.
            SetImage(leftCharacterImage, newProperties.LeftCharacter, () => OnCharacterLoaded(leftCharacterImage));
            SetImage(rightCharacterImage, newProperties.RightCharacter, () => OnCharacterLoaded(rightCharacterImage));
            
            SetImage(leftDecoImage, newProperties.LeftDecorationSprite);
            SetImage(rightDecoImage, newProperties.RightDecorationSprite);
            SetImage(textBoxBackgroundImage, newProperties.TextBoxBackgroundImage);
            
            SetImage(bottomLeftDecoImage, newProperties.BottomLeftDecoImage);
            SetImage(bottomRightDecoImage, newProperties.BottomRightDecoImage);
            SetImage(bottomMiddleDecoImage, newProperties.BottomMiddleDecoImage);
            
            // Read after SetImage has run on unlockImage, so the container follows the lock icon,
            // which follows the unlock text. Moving this line higher would read the previous
            // state.
            additionalContentContainer.SetActive(unlockImage.gameObject.activeSelf);
        }

        /// <summary>
        /// Moves the character to a bottom-centre anchor, keeping its x and raising it by half its
        /// height, both truncated to whole units. For example, x 12.7 and height 301 give 12 and
        /// 150, because the height is cast to int before the division.
        /// </summary>
        private static void OnCharacterLoaded(Graphic character)
        {
            var rectTransform = character.rectTransform;
            var xPos = (int)rectTransform.anchoredPosition.x;
            var yPos = (int)rectTransform.sizeDelta.y / 2;
            character.rectTransform.SetAnchor(AnchorPresets.BottonCenter, xPos, yPos);
        }

        /// <summary>
        /// Widgets left unassigned in the inspector are skipped, and empty text hides the whole
        /// object instead of showing a blank label.
        /// </summary>
        private static void SetText(TMP_Text text, string localizedText)
        {
            if (text != null)
            {
                if (!string.IsNullOrEmpty(localizedText))
                {
                    text.text = localizedText;
                    text.gameObject.SetActive(true);
                }
                else
                {
                    text.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Skips unassigned images. With an asset name, the sprite is applied and the object shown;
        /// otherwise the object is hidden and doneCallback never runs.
        /// </summary>
        private static void SetImage(Image image, string assetName, System.Action doneCallback = null)
        {
            if (image != null)
            {
                if (!string.IsNullOrEmpty(assetName))
                {
                    SpriteService.ApplySprite(assetName, ref image, true, doneCallback);
                    image.gameObject.SetActive(true);
                }
                else
                {
                    image.gameObject.SetActive(false);
                }
            }
        }
    }
}
