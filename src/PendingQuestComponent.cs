using System.Collections.Generic;
using Core.Localization;
using TMPro;
using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Quest info while a quest is running: advisor text, tasks, rewards and, for a timed quest,
    /// the remaining time.
    /// </summary>
    public class PendingQuestComponent : MonoBehaviour
    {
        [SerializeField] AdvisiorTeachingWidget advisorWidget;
        [SerializeField] QuestTaskContainerComponent taskContainer;
        [SerializeField] RewardContainerComponent rewardContainer;
        [SerializeField] GameObject remainingTimeObject;
        [SerializeField] TMP_Text remainingTimeText;

        float endTimestamp;

        /// <summary>
        /// An end timestamp of 0 or less means the quest has no time limit.
        /// </summary>
        public void Setup(IAdvisorTeachingVO advisor, IList<IRewardVO> rewards, IList<IQuestTask> tasks, float endTimestamp)
        {
            advisorWidget.Setup(advisor);
            advisorWidget.ResetPaging();
            taskContainer.Setup(tasks);
            rewardContainer.Setup(rewards);

            this.endTimestamp = endTimestamp;
            if (remainingTimeObject != null)
            {
                remainingTimeObject.SetActive(endTimestamp > 0);
            }

            UpdateRemainingTime();
        }

        void Update()
        {
            UpdateRemainingTime();
        }

        void UpdateRemainingTime()
        {
            if (endTimestamp > 0 && remainingTimeText != null)
            {
                remainingTimeText.text = Localize.Duration(Mathf.Max(0f, endTimestamp - TimeUtil.RealTimeSinceStartup));
            }
        }
    }
}
