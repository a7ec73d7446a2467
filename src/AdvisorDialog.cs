/*
 * Shows an advisor character with a paged speech bubble. Each properties update hooks the
 * advisor's load event and sets the pointers, input delay, continue text and show-me area. When
 * the character finishes loading, OnCharcterLoaded anchors and scales it. If the character on that
 * side changed and animations are enabled, it slides the character in and fades the bubble up.
 * Clicks and the back button are ignored until the input delay passes. After that they page
 * through the text, then run ConfirmAction or close the dialog. The character name per side is
 * remembered between updates and cleared on hide.
 */
namespace PELSALIA.AoK
{
    using DG.Tweening;
    using PELSALIA.AoK.Generated;
    using JetBrains.Annotations;
    using System;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public class AdvisorDialog : ADialogView<AdvisorProperties>
    {
        [SerializeField]
        private AdvisiorTeachingWidget advisorWidget;

        [SerializeField]
        private Image pointerLeft;

        [SerializeField]
        private Image pointerRight;

        [SerializeField]
        private TMP_Text continueText;

        [SerializeField]
        private Button button;

        [SerializeField]
        private GameObject showMeArea;

        [SerializeField]
        private Button showMeButton;

        [SerializeField]
        private CanvasGroup speechBubbleGroup;

        /// <summary>
        /// Horizontal distance between the name sign and the character's end position. It is added
        /// for a left pointer and subtracted for a right pointer.
        /// </summary>
        [SerializeField]
        private float characterNameSignOffsetX;

        /// <summary>
        /// Start values are insertion times in the DOTween sequence, so the slide and the fade can
        /// overlap or be staggered independently.
        /// </summary>
        [Header("Animation")]
        [SerializeField]
        private float startSlideAnimation;

        [SerializeField]
        private float startfadeAnimation;

        [SerializeField]
        private float slideAnimationDuration;

        [SerializeField]
        private float fadeAnimationDuration;

        [SerializeField]
        private Ease slideAnimationEase;

        [SerializeField]
        private Ease fadeAnimationEase;

        /// <summary>
        /// Time point when it is allowed to close by clicking again
        /// </summary>
        private float timeStemp;

        /// <summary>
        /// The character last placed on each side. If the same name is placed on that side again,
        /// the slide-in is skipped.
        /// </summary>
        private string currentCharacterLeft;
        private string currentCharacterRight;

        /// <summary>
        /// The last animation sequence, kept so it can be killed when a new character is placed
        /// while it is still playing.
        /// </summary>
        private Tween tween;

        protected override void DialogLoad()
        {
            // Listeners are added on load and removed on unload as a pair, so reloading does not
            // stack duplicate handlers.
            button.onClick.AddListener(OnButtonClick);
            showMeButton.onClick.AddListener(OnShowMeClick);
        }

        protected override void DialogUnload()
        {
            button.onClick.RemoveListener(OnButtonClick);
            showMeButton.onClick.RemoveListener(OnShowMeClick);
        }

        protected override void DialogHide()
        {
            base.DialogHide();
            // Clearing the names makes the next show animate its character even if it is the same
            // one as before.
            currentCharacterLeft = null;
            currentCharacterRight = null;
        }

        protected override void PropertiesUpdated(AdvisorProperties newProperties)
        {
            base.PropertiesUpdated(newProperties);
            // The bubble stays invisible until OnCharcterLoaded either fades it in or sets it
            // fully visible.
            speechBubbleGroup.alpha = 0f;

            //Advisor
            newProperties.Advisor.AdvisorChanged += () => { OnCharcterLoaded(newProperties); };
            // The AdvisorChanged handler above captures this update's properties, so placement
            // uses this update's anchor, size and position. It is attached before Setup, so a load
            // raised during Setup still reaches it.
            advisorWidget.Setup(newProperties.Advisor);

            //PointerSettings
            pointerLeft.gameObject.SetActive(newProperties.PointerDirection == QuestIntroPointerDirectionType.Left);
            pointerRight.gameObject.SetActive(newProperties.PointerDirection == QuestIntroPointerDirectionType.Right);

            // Example: at 10.0 s real time with InputDelay 1.5, clicks before 11.5 s do nothing.
            timeStemp = TimeUtil.RealTimeSinceStartup + newProperties.InputDelay;

            //Show continue text
            continueText.gameObject.SetActive(newProperties.IsContinueTextVisible);

            //ShowMe Area
            advisorWidget.ResetPaging();
            // Paging resets so the new text starts on its first page. The show-me area appears
            // only for a type other than None.
            showMeArea.SetActive(newProperties.ShowMeType != AdvisorShowMeType.None);
        }

        private void OnButtonClick()
        {
            // Once the delay has passed, each click advances one page. Only on the last page does
            // it confirm or close.
            if ((timeStemp - TimeUtil.RealTimeSinceStartup) <= 0)
            {
                if (advisorWidget.HasContentAnotherPage())
                {
                    advisorWidget.ShowNextTextPage();
                }
                else
                {
                    // A ConfirmAction replaces closing, so the dialog stays open unless that
                    // action closes it.
                    if (oldProperties.ConfirmAction != null)
                    {
                        oldProperties.ConfirmAction.Dispatch();
                    }
                    else
                    {
                        CloseDialog();
                    }
                }
            }
        }

        private void OnShowMeClick()
        {
            // The dialog closes before the show-me action runs. Most show-me types then close all
            // dialogs themselves and open another screen.
            CloseDialog();
            oldProperties.ShowMeType.DoShowMe();
        }

        /// <summary>
        /// Places the charater on screen.
        /// This can be customized to show every character in different way.
        /// For example: opening the gate anmiaton or the ride anmiation.
        /// </summary>
        [UsedImplicitly]
        private void OnCharcterLoaded(AdvisorProperties properties)
        {
            advisorWidget.SetNativeSize();
            advisorWidget.Character.SetAnchor(properties.Anchor);
            advisorWidget.Character.SetPivot(PivotPresets.BottomCenter);
            advisorWidget.Character.localScale = properties.Size;
            Vector2 pos = advisorWidget.CharacterNameSignRect.anchoredPosition;
            advisorWidget.CharacterNameSignRect.SetAnchor(properties.Anchor, pos.x, pos.y);
            var endPosition = properties.AnchoredPosition;
            var slideStartpoint = endPosition;
            var playAnimation = false;

            // Stops a sequence still running from an earlier placement so it cannot keep moving
            // the character or fading the bubble.
            if (tween != null && tween.IsInitialized() && tween.IsPlaying())
            {
                tween.Kill();
            }

            // The slide start x is set absolutely rather than relative to the end. Example: a
            // character 400 wide starts at x = -200 on the left or x = 200 on the right, then
            // slides to endPosition.x with y unchanged. Any other direction keeps start equal to
            // end and leaves playAnimation false.
            switch (properties.PointerDirection)
            {
                case QuestIntroPointerDirectionType.Left:
                {
                    var previousCharacter = properties.Advisor.AdvisorPicName;
                    //Slide-pos plus width of characterSprite
                    slideStartpoint.x = -advisorWidget.Character.sizeDelta.x / 2;

                    // Animates only when this side had no character or a different one. Showing
                    // the same advisor on the left twice in a row skips the slide the second time.
                    playAnimation = String.IsNullOrEmpty(currentCharacterLeft) || currentCharacterLeft != previousCharacter;
                    currentCharacterLeft = previousCharacter;
                    advisorWidget.CharacterNameSignRect.anchoredPosition = new Vector3(endPosition.x + characterNameSignOffsetX,
                                                                                       advisorWidget.CharacterNameSignRect.anchoredPosition.y,
                                                                                       0);
                    break;
                }
                case QuestIntroPointerDirectionType.Right:
                {
                    var previousCharacter = properties.Advisor.AdvisorPicName;
                    //Slide-pos plus width of characterSprite
                    slideStartpoint.x = advisorWidget.Character.sizeDelta.x / 2;
                    playAnimation = String.IsNullOrEmpty(currentCharacterRight) || currentCharacterRight != previousCharacter;
                    currentCharacterRight = previousCharacter;
                    advisorWidget.CharacterNameSignRect.anchoredPosition = new Vector3(endPosition.x - characterNameSignOffsetX,
                                                                                       advisorWidget.CharacterNameSignRect.anchoredPosition.y,
                                                                                       0);
                    break;
                }
            }

            // With animations turned off or an unchanged character, the character jumps to its end
            // position and the bubble shows at once.
            if (SettingsModel.GetSetting(GameSettings.SettingsAnimations) && playAnimation)
            {
                var sequence = DOTween.Sequence();
                advisorWidget.Character.anchoredPosition = slideStartpoint;

                // The OnComplete callbacks set the exact final position and alpha once each tween
                // ends.
                sequence.Insert(this.startSlideAnimation,
                    advisorWidget.Character.DOAnchorPosX(endPosition.x, this.slideAnimationDuration)
                               .SetEase(this.slideAnimationEase)
                               .OnComplete(() => { advisorWidget.Character.anchoredPosition = endPosition; })
                );

                sequence.Insert(this.startfadeAnimation,
                    speechBubbleGroup.DOFade(1, this.fadeAnimationDuration)
                                .SetEase(this.fadeAnimationEase)
                                .OnComplete(() => { speechBubbleGroup.alpha = 1; })
                );

                tween = sequence;
            }
            else
            {
                advisorWidget.Character.anchoredPosition = endPosition;
                speechBubbleGroup.alpha = 1f;
            }
        }

        /// <summary>
        /// The back button behaves exactly like tapping the dialog, including the input delay and
        /// paging.
        /// </summary>
        public override void BackButtonPressed()
        {
            OnButtonClick();
        }
    }
}
