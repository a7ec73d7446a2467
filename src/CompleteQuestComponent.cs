/*
 * Panel for a quest whose tasks are all done. Setup fills the advisor text and the reward list,
 * and a click on the collect button is passed on as CollectClicked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Quest info once all tasks are done: advisor text, rewards and the collect button.
    /// </summary>
    public class CompleteQuestComponent : MonoBehaviour
    {
        [SerializeField] AdvisiorTeachingWidget advisorWidget;
        [SerializeField] RewardContainerComponent rewardContainer;
        [SerializeField] Button collectButton;

        public event Action CollectClicked;

        void Awake()
        {
            // The listener is added in Awake and removed in OnDestroy, so it is registered exactly
            // once for the component's lifetime.
            collectButton.onClick.AddListener(OnCollectClicked);
        }

        void OnDestroy()
        {
            collectButton.onClick.RemoveListener(OnCollectClicked);
        }

        public void Setup(IAdvisorTeachingVO advisor, IList<IRewardVO> rewards)
        {
            advisorWidget.Setup(advisor);
            // Paging is reset after the new advisor data is set, each time Setup runs.
            advisorWidget.ResetPaging();
            rewardContainer.Setup(rewards);
        }

        void OnCollectClicked()
        {
            // With no subscriber the click is ignored.
            CollectClicked.Dispatch();
        }
    }
}
