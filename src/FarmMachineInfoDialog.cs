/*
 * Shows the info dialog for one farm machine: its name, description, current-stage image and a
 * scrolling table with one row per stage, listing the running total of each stat bonus. New
 * properties rebuild all of this, open the context menu of the matching farm machine in the scene
 * and toggle the previous and next buttons. Those buttons cycle through the three farm machine
 * types and reopen the dialog with the changed properties. The list of scene controllers is
 * fetched on show and dropped on hide, so a context menu is opened only while the dialog is shown.
 */
using System.Collections.Generic;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Core.Localization;

namespace PELSALIA.AoK
{
    public class FarmMachineInfoDialog : ADialogView<FarmMachineInfoDialogProperties>
    {
        /// <summary>
        /// Cycle order for the previous and next buttons; stepping wraps around at both ends.
        /// </summary>
        private static readonly OutskirtsType[] farmMachines =
        {
            OutskirtsType.FarmMachineHappiness,
            OutskirtsType.FarmMachineMarketXp,
            OutskirtsType.FarmMachinePlayerXp
        };

        [SerializeField] private Button previousButton;
        [SerializeField] private Button nextButton;

        [SerializeField] private PageableTextWidget speechBubbleText;
        [SerializeField] private TMP_Text farmMachineText;
        [SerializeField] private Image farmMachineImage;
        [SerializeField] private FarmMachineInfoScrollerController scrollerController;
        [SerializeField] private DialogInfoWidget[] widgets;

        [SerializeField, AssetName] private string levelAssetName;

        /// <summary>
        /// Localization ids for the two value formats chosen in GetLocalizeTextValue.
        /// </summary>
        [SerializeField, LocalizedString] private string buffValuePercentageTextId;

        [SerializeField, LocalizedString] private string buffValueAddTextId;

        private List<FarmMachineController> controllers;


        protected override void DialogLoad()
        {
            base.DialogLoad();

            scrollerController.Init();
        }


        protected override void DialogShow()
        {
            base.DialogShow();
            previousButton.onClick.AddListener(OnPreviousFarmMachineButtonPressed);
            nextButton.onClick.AddListener(OnNextFarmMachineButtonPressed);
            // Taken from SceneInfoService, where each enabled FarmMachineController registers
            // itself.
            controllers = SceneInfoService.Get<List<FarmMachineController>>();
            speechBubbleText.Init();
        }


        protected override void DialogHide()
        {
            base.DialogHide();
            previousButton.onClick.RemoveListener(OnPreviousFarmMachineButtonPressed);
            nextButton.onClick.RemoveListener(OnNextFarmMachineButtonPressed);
            controllers = null;
            speechBubbleText.Dispose();
        }


        protected override void PropertiesUpdated(FarmMachineInfoDialogProperties newProperties)
        {
            base.PropertiesUpdated(newProperties);
            SetupDialog(newProperties);
            // If no scene controller of that type is registered, no context menu is opened.
            OpenContextMenu(newProperties.OutskirtsType);
            previousButton.gameObject.SetActive(newProperties.HasPreviousButton);
            nextButton.gameObject.SetActive(newProperties.HasNextButton);
            // Paging restarts because SetupDialog has replaced the description text.
            speechBubbleText.ResetPaging();
        }


        private void SetupDialog(FarmMachineInfoDialogProperties properties)
        {
            outsideBuildingType farmMachine =
                BalancingDataService.GetBalancingData<outsideBuildingType>((int)properties.OutskirtsType);
            farmMachineText.text = Localize.Text(farmMachine.locaKey);
            // The description key is the machine's balancing name with a _desc suffix.
            speechBubbleText.SetText(Localize.Text(farmMachine.name + "_desc"));
            int level = OutskirtsService.GetOutskirtLevel(properties.OutskirtsType);
            // Stages are stored in level order from index 0, so level 3 reads index 2.
            outsideBuildingStageType stage = farmMachine.outsideBuildingStage[level - 1];
            // The sprite name joins the machine name and the stage's visual level with an
            // underscore.
            SpriteService.ApplySprite(farmMachine.name + "_" + stage.visualLevel, ref farmMachineImage);
            IList<FarmMachineInfoVO> viewData = GenerateViewData(farmMachine, properties.LevelOffset);
            SetupWidgets(farmMachine, viewData, level);
        }


        private void SetupWidgets(outsideBuildingType data, IList<FarmMachineInfoVO> viewDatas,
            int currentLevel)
        {
            // When viewDatas is null or empty, the header widgets are left untouched, but the
            // scroller still gets the data and a start index. For example, current level 3 with
            // ten stages gives min(2, 5) = 2.
            if (viewDatas != null && viewDatas.Count > 0)
            {
                int widgetIndex = 0;

                AddLevelEntry(ref widgetIndex);
                // The header's buff icon comes from the first stat of the first stage. Without
                // one, that widget slot is hidden but still counted.
                if (data.outsideBuildingStage.Length > 0 && data.outsideBuildingStage[0].shownStat.Length > 0)
                {
                    AddBuffEntry(data.outsideBuildingStage[0].shownStat[0].icon, ref widgetIndex);
                }
                else
                {
                    widgets[widgetIndex].SetActive(false);
                    widgetIndex++;
                }

                // Widgets past the filled ones are hidden, and the last filled one gets no
                // divider, the same rule the cell view uses.
                for (int i = 0; i < widgets.Length; i++)
                {
                    DialogInfoWidget widget = widgets[i];
                    widget.SetActive(i < widgetIndex);
                    widget.ShowDevider(i < widgetIndex - 1);
                }
            }

            // Force max center entry on current stage + fix range errors with fewer stages
            scrollerController.SetData(viewDatas, Mathf.Min(currentLevel - 1, data.outsideBuildingStage.Length - 5));
        }


        /// <summary>
        /// Each Add method fills the next widget slot and advances the shared index passed by ref.
        /// </summary>
        private void AddLevelEntry(ref int widgetIndex)
        {
            DialogInfoWidget widget = widgets[widgetIndex];
            widget.SetSprite(levelAssetName);
            widgetIndex++;
        }


        private void AddBuffEntry(string assetName, ref int widgetIndex)
        {
            DialogInfoWidget widget = widgets[widgetIndex];
            widget.SetSprite(assetName);
            widgetIndex++;
        }


        private List<FarmMachineInfoVO> GenerateViewData(outsideBuildingType farmMachine, int levelOffset)
        {
            // The balancing id doubles as the OutskirtsType value, the same mapping SetupDialog
            // uses in the other direction.
            OutskirtsType type = (OutskirtsType)farmMachine.Id;
            List<FarmMachineInfoVO> viewData = new List<FarmMachineInfoVO>();
            int length = farmMachine.outsideBuildingStage.Length;
            int level = OutskirtsService.GetOutskirtLevel(type);
            // Holds one running total per stat, sized from the first stage's stat count and
            // carried across all stages.
            double[] buffValues = new double[farmMachine.outsideBuildingStage[0].shownStat.Length];

            for (int i = 0; i < length; i++)
            {
                outsideBuildingStageType stage = farmMachine.outsideBuildingStage[i];
                FarmMachineInfoVO data = new FarmMachineInfoVO();

                // The displayed level is shifted by LevelOffset, but the highlight compares the
                // unshifted stage level with the machine's current level.
                data.Level = stage.level + levelOffset;
                data.IsHighlighted = stage.level == level;

                // Stages without stats leave LocalizedValueTexts null.
                if (stage.shownStat.Length > 0)
                {
                    string[] localizedValueTexts = new string[stage.shownStat.Length];

                    for (int j = 0; j < stage.shownStat.Length; ++j)
                    {
                        outskirtsShownStatType stat = stage.shownStat[j];
                        // Bonuses accumulate, so each row shows the total up to that stage.
                        // Bonuses of 0.05 and 0.03 show 0.05 on the first row and 0.08 on the
                        // second.
                        buffValues[j] += stat.bonusValue;
                        localizedValueTexts[j] = GetLocalizeTextValue(buffValues[j], stat.valueType);
                    }

                    data.LocalizedValueTexts = localizedValueTexts;
                }

                viewData.Add(data);
            }

            return viewData;
        }


        private string GetLocalizeTextValue(double value, string shownStatType)
        {
            // `Percentage` is quick way of checking value type as none are enum fields in the configs
            if (!string.IsNullOrEmpty(shownStatType) && shownStatType == "percentage")
            {
                // Percentage values are stored as fractions, so 0.08 is shown as 8 through the
                // percentage text.
                return Localize.Text(buffValuePercentageTextId, Localize.Number(value * 100));
            }
            else
            {
                return Localize.Text(buffValueAddTextId, Localize.Number(value));
            }
        }


        /// <summary>
        /// Steps back through farmMachines and wraps from the first to the last, so
        /// FarmMachineHappiness goes to FarmMachinePlayerXp. A type not in the list stays
        /// unchanged, and the dialog is reopened with it as is.
        /// </summary>
        private void OnPreviousFarmMachineButtonPressed()
        {
            OutskirtsType outskirtsType = oldProperties.OutskirtsType;
            int length = farmMachines.Length;

            for (int i = 0; i < length; i++)
            {
                if (outskirtsType == farmMachines[i])
                {
                    oldProperties.OutskirtsType = i > 0 ? farmMachines[i - 1] : farmMachines[length - 1];
                    break;
                }
            }

            // The same properties object is changed and passed back into OpenDialog, so its other
            // values, such as the button flags and LevelOffset, carry over.
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.FarmMachineInfoDialogIdentifier, oldProperties));
        }


        private void OnNextFarmMachineButtonPressed()
        {
            OutskirtsType outskirtsType = oldProperties.OutskirtsType;
            int length = farmMachines.Length;

            for (int i = 0; i < length; i++)
            {
                if (outskirtsType == farmMachines[i])
                {
                    // Steps forward with wrap-around, so FarmMachinePlayerXp goes to
                    // FarmMachineHappiness.
                    oldProperties.OutskirtsType = i < length - 1 ? farmMachines[i + 1] : farmMachines[0];
                    break;
                }
            }

            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.FarmMachineInfoDialogIdentifier, oldProperties));
        }


        private void OpenContextMenu(OutskirtsType outskirtsType)
        {
            // controllers is null outside the show-to-hide span, so calls made then open nothing.
            // Only the first controller of the matching type is used.
            if (controllers != null && controllers.Count > 0)
            {
                for (int i = 0; i < controllers.Count; ++i)
                {
                    FarmMachineController controller = controllers[i];

                    if (controller.OutskirtsType == outskirtsType)
                    {
                        ContextMenuService.OpenContextMenu(controller);
                        break;
                    }
                }
            }
        }
    }
}
