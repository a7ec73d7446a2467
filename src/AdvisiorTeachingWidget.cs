using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Advisor character with name sign, header and paged speech text. AdvisorChanged of the
    /// advisor is called once the character sprite is loaded, so the owner can place it.
    /// </summary>
    public class AdvisiorTeachingWidget : MonoBehaviour
    {
        [SerializeField] Image characterImage;
        [SerializeField] RectTransform characterNameSign;
        [SerializeField] TMP_Text characterNameText;
        [SerializeField] TMP_Text headerText;
        [SerializeField] PageableTextWidget contentText;

        public RectTransform Character => characterImage.rectTransform;

        public RectTransform CharacterNameSignRect => characterNameSign;

        public void Setup(IAdvisorTeachingVO advisor)
        {
            SpriteService.ApplySprite(advisor.AdvisorPicName, ref characterImage, true, advisor.AdvisorChanged);

            // Empty name or header texts hide their objects.
            characterNameSign.gameObject.SetActive(!string.IsNullOrEmpty(advisor.CharacterName));
            characterNameText.text = advisor.CharacterName;
            if (headerText != null)
            {
                headerText.gameObject.SetActive(!string.IsNullOrEmpty(advisor.HeaderText));
                headerText.text = advisor.HeaderText;
            }

            contentText.SetText(advisor.ContentText);
        }

        public void SetNativeSize()
        {
            characterImage.SetNativeSize();
        }

        public void ResetPaging() => contentText.ResetPaging();

        public bool HasContentAnotherPage() => contentText.HasContentAnotherPage();

        public void ShowNextTextPage() => contentText.ShowNextTextPage();
    }
}
