/*
 * Shows a league reward notice with a title, paged body text and rewards, and runs the caller's
 * collect callback when the collect button is pressed. The character sprite is set once on load
 * from LeagueRewardDialogDefinition, and the paged body widget is initialized on load and disposed
 * on unload.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PELSALIA.AoK {
	public class LeagueRewardDialog : ADialogView<LeagueRewardDialogProperties> {
	    [Header("Speech bubble")]
		[SerializeField] private TMP_Text titleTextfield;
		[SerializeField] private PageableTextWidget bodyTextfield;
        [Header("Rewards")]
		[SerializeField] private RewardComponent[] rewards;
		[SerializeField] private TMP_Text rewardTextfield;
        
		[SerializeField] private Button collectButton;
		[SerializeField] private Image characterImages;

		protected override void DialogLoad() {
			LeagueRewardDialogDefinition definition = ((LeagueRewardDialogDefinition)Definition);
			characterImages.sprite = definition.characterSprite;
			characterImages.enabled = true;
			bodyTextfield.Init();
		}

		protected override void DialogUnload() {
			bodyTextfield.Dispose();
		}

		protected override void DialogShow() {
			base.DialogShow();
			collectButton.onClick.AddListener(OnCollectButtonClicked);
		}

		protected override void DialogHide() {
			base.DialogHide();
			collectButton.onClick.RemoveListener(OnCollectButtonClicked);
		}

		protected override void PropertiesUpdated(LeagueRewardDialogProperties newProperties) {
			titleTextfield.text = newProperties.TitleText;
			bodyTextfield.SetText(newProperties.BodyText);
			rewardTextfield.enabled = !newProperties.HideRewardHeadline;
			
			this.SetupRewards(newProperties.Rewards);
		}
		
	    /// <summary>
	    /// Fills components in order up to the shorter of the two lengths and hides the rest;
	    /// reward data beyond the component count is not shown. Example: 2 rewards and 4 components
	    /// show components 0 and 1 and hide 2 and 3.
	    /// </summary>
	    private void SetupRewards(IList<IRewardVO> rewardDatas) {
	        int index = 0;
	        
	        for(; index < rewardDatas.Count && index < rewards.Length; ++index) {
	            rewards[index].Setup(rewardDatas[index]);
	            rewards[index].gameObject.SetActive(true);
	        }
	        
	        this.HideUnusedRewardComponents(index);
	    }
	    
	    private void HideUnusedRewardComponents(int listIndex) {
	        for(int i = listIndex; i < rewards.Length; ++i) {
	            rewards[i].gameObject.SetActive(false);
	        }
	    }

	    /// <summary>
	    /// The callback from oldProperties runs before CloseDialog and is skipped when null.
	    /// </summary>
	    private void OnCollectButtonClicked() {
	        oldProperties.CollectCallback?.Invoke();
	        CloseDialog();
	    }
	}
}
