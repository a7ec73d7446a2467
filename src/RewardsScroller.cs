/*
 * Scroller controller for RewardCellView cells built from RewardVO data, plus write-only switches
 * that show or hide its container and navigation arrows.
 */
using System;
using UnityEngine;

namespace PELSALIA.AoK
{
    [Serializable]
    public class RewardsScroller : AEnhancedScrollerController<RewardCellView, RewardVO>
    {
        [SerializeField] private GameObject container;
        [SerializeField] private GameObject leftArrow;
        [SerializeField] private GameObject rightArrow;
        
        public void Init()
        {
            base.Init();
        }

        /// <summary>
        /// Left empty, so no extra data is written to cell views here.
        /// </summary>
        protected override void SetAdditionalDataToView(RewardCellView cellView)
        {
        }

        public bool SetActive
        {
            set
            {
                if (container != null)
                    container.SetActive(value);
            }
        }
        /// <summary>
        /// Both arrows take the same value; an unassigned arrow is skipped.
        /// </summary>
        public bool SetArrowsActive
        {
            set
            {
                if (leftArrow != null)
                    leftArrow.SetActive(value);
                if (rightArrow != null)
                    rightArrow.SetActive(value);
            }
        }
    }
    }
