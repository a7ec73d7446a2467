using Core.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Offers the ranks a coop member can be given, one button per rank in the order of the
    /// properties; a rank the member already holds or the viewer may not give can't be picked, and
    /// its reason is shown instead. Closing reports the cancel.
    /// </summary>
    public class ChangeRankDialog : ADialogView<CoopChangeRankDialogProperties>
    {
        [SerializeField] private Button[] rankButtons;
        [SerializeField] private TMP_Text[] rankNameTexts;
        [SerializeField] private Image[] rankIcons;
        [SerializeField] private TMP_Text[] reasonTexts;

        protected override void DialogShow()
        {
            for (int i = 0; i < rankButtons.Length; i++)
            {
                int index = i;
                rankButtons[i].onClick.AddListener(() => OnRankClicked(index));
            }
        }

        protected override void DialogHide()
        {
            for (int i = 0; i < rankButtons.Length; i++)
            {
                rankButtons[i].onClick.RemoveAllListeners();
            }
        }

        protected override void PropertiesUpdated(CoopChangeRankDialogProperties newProperties)
        {
            for (int i = 0; i < rankButtons.Length; i++)
            {
                bool shown = i < newProperties.Ranks.Count;
                rankButtons[i].gameObject.SetActive(shown);
                if (!shown)
                {
                    continue;
                }

                RankDisplayData rank = newProperties.Ranks[i];
                rankNameTexts[i].text = rank.RankName;
                SpriteService.ApplySprite(rank.RankIconName, ref rankIcons[i]);
                rankButtons[i].interactable = rank.IsInteractable && !rank.IsSelected;
                reasonTexts[i].text = string.IsNullOrEmpty(rank.NotInteractableReasonKey) ? string.Empty : Localize.Text(rank.NotInteractableReasonKey);
            }
        }

        private void OnRankClicked(int index)
        {
            RankDisplayData rank = oldProperties.Ranks[index];
            if (!rank.IsInteractable || rank.IsSelected)
            {
                return;
            }

            oldProperties.RankSelected.Dispatch(oldProperties.Member, rank.RoleId);
            CloseDialog();
        }

        protected override void OnCloseButtonClicked()
        {
            oldProperties.Canceled.Dispatch();
        }
    }
}
