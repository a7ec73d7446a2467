/*
 * Reward widget that also shows a speech bubble with the name text whenever a name is given, and
 * hides the bubble otherwise. The bubble container is optional, but the text field is written
 * whenever a name is present.
 */
using System;
using UnityEngine;

namespace PELSALIA.AoK
{
    [Serializable]
    public class MysteryChestRewardWidget : RewardWidget
    {
        [SerializeField] private GameObject speechbubbleContainer;
        [SerializeField] private TMPro.TMP_Text speechbubbleText;

        public override void Setup(string iconName, string name, string value)
        {
            base.Setup(iconName, name, value);
            
            if (!string.IsNullOrEmpty(name))
            {
                speechbubbleText.text = name;
                if (speechbubbleContainer != null)
                {
                    speechbubbleContainer.SetActive(true);
                }
            } else if (speechbubbleContainer != null)
            {
                speechbubbleContainer.SetActive(false);
            }
        }
    }
}
