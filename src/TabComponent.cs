/*
 * A clickable tab that raises TabClicked with its Index when its Button is pressed. Its setters
 * for icon, title, background and indicator skip work when the requested sprite is already shown.
 * The icon loads asynchronously, so the latest requested name is remembered and checked when the
 * load completes. Title visibility also switches the layout group's right padding between two
 * configured values.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    [RequireComponent(typeof(Button))]
    public sealed class TabComponent: MonoBehaviour
    {
        public event Action<int> TabClicked;

        [Header("Components"), SerializeField]
        private Image icon;
        [SerializeField]
        private Image backgroundImage;
        [SerializeField]
        private TMPro.TMP_Text titleText;
        [SerializeField]
        private Image indicatorImage;

        [SerializeField]
        private HorizontalLayoutGroup HorizontalLayoutGroup;

        [Header("Padding"), SerializeField]
        private int ActivePaddingRight;
        [SerializeField]
        private int InactivePaddingRight;

        /// <summary>
        /// Position of this tab in TabsWidget's arrays, sent with TabClicked.
        /// </summary>
        [HideInInspector]
        public int Index;

        /// <summary>
        /// Non-null marks the tab as blocked; TabsWidget then shows this text as a tooltip instead
        /// of switching.
        /// </summary>
        [HideInInspector]
        public string DisableReason;
        public bool IsInactive { get; set; }

        private Button buttonRef;

        private Button Button
        {
            get
            {
                if (buttonRef == null)
                {
                    buttonRef = GetComponent<Button>();
                }
                return buttonRef;
            }
        }

        private string currentImageName;

        private void Awake()
        {
            // Paired with the removal in OnDestroy, so the button keeps no listener to a destroyed
            // tab.
            Button.onClick.AddListener(OnButtonClicked);
        }

        private void OnDestroy()
        {
            Button.onClick.RemoveListener(OnButtonClicked);
        }

        public void SetImage(string iconName)
        {
            // && binds before ||, so this returns when the name is empty or the icon already shows
            // a sprite with that name.
            if (string.IsNullOrEmpty(iconName) || icon.sprite != null && icon.sprite.name == iconName)
            {
                return;
            }
            // Remembered before the asynchronous load, so OnSpriteIconLoaded can tell whether a
            // newer request has replaced it.
            currentImageName = iconName;
            SpriteService.ApplySprite(iconName, ref icon, false, OnSpriteIconLoaded);
        }

        void OnSpriteIconLoaded()
        {
            if (icon == null || icon.sprite == null)
            {
                return;
            }
            if(string.IsNullOrEmpty(currentImageName))
            {
                icon.Enable(false);
                return;
            }

            // A load for an older name finished after a newer request, so ask again for the
            // current name.
            if(currentImageName != icon.sprite.name)
            {
                SetImage(currentImageName);
                return;
            }

            icon.Enable(true);
        }

        public void SetTitleText(string title)
        {
            if (titleText == null)
            {
                return;
            }

            // The new title stays hidden until SetTitleTextVisibility decides; TabsWidget calls it
            // right after this.
            titleText.gameObject.SetActive(false);
            titleText.text = title;
        }

        public void SetTitleTextVisibility(bool isVisible)
        {
            if (titleText == null)
            {
                return;
            }

            // The title shows only when requested and non-empty; isVisible true with an empty
            // title hides it and applies InactivePaddingRight.
            titleText.gameObject.SetActive(!string.IsNullOrEmpty(titleText.text) && isVisible);
            HorizontalLayoutGroup.padding.right = (isVisible && !string.IsNullOrEmpty(titleText.text)) ?
                                                    ActivePaddingRight : InactivePaddingRight;
        }

        public void SetBackgroundImage(Sprite sprite)
        {
            if (sprite == null || (backgroundImage.sprite != null && backgroundImage.sprite.name == sprite.name))
            {
                return;
            }

            backgroundImage.sprite = sprite;
        }

        public void SetIndicatorImage(string indicatorIconName)
        {
            if (indicatorImage == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(indicatorIconName) || (indicatorImage.sprite != null && indicatorImage.sprite.name == indicatorIconName))
            {
                return;
            }

            SpriteService.ApplySprite(indicatorIconName, ref indicatorImage);
        }

        public void SetIndicatorVisibility(bool visible)
        {
            if (indicatorImage != null)
            {
                indicatorImage.enabled = visible;
            }
        }

        public bool Interactable { set => Button.interactable = value; }

        /// <summary>
        /// activeSelf reflects SetTitleTextVisibility, which TabsWidget turns on only for the
        /// selected tab.
        /// </summary>
        public bool IsTitleVisible => titleText != null && titleText.gameObject.activeSelf;

        private void OnButtonClicked()
        {
            TabClicked?.Dispatch(Index);
        }
    }
}
