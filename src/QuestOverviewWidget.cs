using System;
using PELSALIA.AoK.Generated.Protobuf;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    /// <summary>
    /// One quest in the quest overview: its two sprites, selection, completion and event/timed
    /// marks. Init must run once before the first Setup.
    /// </summary>
    public class QuestOverviewWidget : MonoBehaviour
    {
        [SerializeField] Button button;
        [SerializeField] Image leftImage;
        [SerializeField] Image rightImage;
        [SerializeField] GameObject selectedBorder;
        [SerializeField] GameObject completedMark;
        [SerializeField] GameObject eventMark;
        [SerializeField] GameObject timedMark;

        public event Action Clicked;

        public void Init()
        {
            button.onClick.AddListener(OnClicked);
        }

        /// <summary>
        /// Null hides the widget, e.g. the empty slots of the last row.
        /// </summary>
        public void Setup(IQuestOverviewVO quest)
        {
            gameObject.SetActive(quest != null);
            if (quest == null)
            {
                return;
            }

            SpriteService.ApplySprite(quest.LeftSpriteName, ref leftImage);
            SpriteService.ApplySprite(quest.RightSpriteName, ref rightImage);
            SetActive(selectedBorder, quest.Selected);
            SetActive(completedMark, quest.State == QuestStateType.Complete);
            SetActive(eventMark, quest.IsEventQuest);
            SetActive(timedMark, quest.IsTimedQuest);
        }

        static void SetActive(GameObject mark, bool active)
        {
            if (mark != null)
            {
                mark.SetActive(active);
            }
        }

        void OnClicked()
        {
            Clicked.Dispatch();
        }
    }
}
