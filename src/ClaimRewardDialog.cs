/*
 * Dialog that shows a speech bubble with paged body text and the rewards being claimed, then runs
 * the caller's collect callback and closes when the collect button is pressed. Widgets are
 * initialised on load, and the body text widget is disposed on unload. On show the particles start
 * and the button listener is attached; on hide the listener is detached. Each properties update
 * refills the title, body, character image and rewards, using the scroller for several rewards and
 * the single widget for one.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    public class ClaimRewardDialog : ADialogView<ClaimRewardDialogProperties>
    {
        [Header("Speech bubble")]
        [SerializeField]
        private TMP_Text titleTextfield;

        [SerializeField]
        private PreviewImageWidget characterImage;

        [SerializeField] private PageableTextWidget bodyTextfield;

        [Header("Rewards")]
        [SerializeField]
        private RewardsScroller rewards;

        [SerializeField]
        private RewardWidget singleReward;

        [SerializeField]
        private Button collectButton;

        [Header("Special effects")]
        [SerializeField]
        private ParticleSystem[] particles;

        protected override void DialogLoad()
        {
            this.bodyTextfield.Init();
            this.rewards.Init();
        }

        protected override void DialogUnload()
        {
            this.bodyTextfield.Dispose();
        }

        protected override void DialogShow()
        {
            base.DialogShow();

            foreach (var particle in this.particles)
            {
                particle.Play();
            }

            this.collectButton.onClick.AddListener(OnCollectButtonClicked);
        }

        protected override void DialogHide()
        {
            base.DialogHide();

            // Removing the listener on hide stops repeated show and hide cycles from stacking
            // duplicate click handlers.
            this.collectButton.onClick.RemoveListener(OnCollectButtonClicked);
        }

        protected override void PropertiesUpdated(ClaimRewardDialogProperties newProperties)
        {
            this.titleTextfield.text=newProperties.TitleText;
            this.bodyTextfield.SetText(newProperties.BodyText);

            this.SetupRewards(newProperties.Rewards);
            this.SetCharacterImage(newProperties.CharacterImageName);
        }

        private void SetCharacterImage(string imageName)
        {
            this.characterImage.Setup(imageName);
        }

        private void SetupRewards(IList<IRewardVO> rewardDatas)
        {
            var convertedRewards = RewardVOFactory.ConvertToRewardVO(rewardDatas);
            // With more than one reward, the scroller is filled, reset to the first entry, and the
            // single widget is cleared. Otherwise the first entry goes to the single widget, so
            // the converted list must hold at least one reward.
            if (convertedRewards.Count > 1)
            {
                this.rewards.SetData(convertedRewards);
                this.rewards.SetActive = true;
                this.rewards.JumpToIndex(0);

                this.singleReward.Clear();
            }
            else
            {
                this.rewards.SetActive = false;
                this.singleReward.Setup(convertedRewards[0]);
            }
        }

        private void OnCollectButtonClicked()
        {
            // The callback comes from the properties last applied, and it runs before the dialog
            // closes.
            this.oldProperties.CollectCallback.Dispatch();
            this.CloseDialog();
        }
    }
}
