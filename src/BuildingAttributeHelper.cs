
/*
 * Builds the icon-and-text rows that describe a building's stats, from balancing data looked up by
 * building type and level. The rows cover an upgrade preview, which compares a stage with the next
 * one, a construction preview, the values of a single stage, and demolish requirements and
 * refunds. Each method adds a row only for stats that pass its non-zero or positive check, in a
 * fixed order, and returns them as an array. When a stage lookup returns null, the method logs a
 * warning and returns an empty array. XP and construction time in the previews pass through
 * construction buffs of the current farm.
 */
using Core.Localization;

using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

using System.Collections.Generic;

using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// One displayed row: an icon asset name, the text beside it, an optional material and a text
    /// color. The color starts as opaque white and is kept wherever a method does not set it.
    /// </summary>
    public class AttributeDisplayVO
    {
        public string IconAssetName;
        public string DisplayedValue;
        public Material TextMaterial;
        public Color TextColor = new Color(1f, 1f, 1f, 1f);
    }

    public static class BuildingAttributeHelper
    {
        /// <summary>
        /// Describes what the upgrade from buildingLevel to buildingLevel + 1 brings. Storage and
        /// workers are shown only when they rise, as the difference added. For example, storage
        /// going from 100 to 150 yields "value_nominal_add" with 50. Happiness is shown on any
        /// change, either up or down.
        /// </summary>
        public static AttributeDisplayVO[] GetUpgradeBuildingAttributes(BuildingsType buildingsType, int buildingLevel)
        {
            buildingType buildingBalancingData = BalancingDataService.GetBalancingData<buildingType>((int)buildingsType);
            stageType currentStage = buildingBalancingData.GetStageType(buildingLevel);
            stageType nextStage = buildingBalancingData.GetStageType(buildingLevel + 1);

            // Every stat below is a difference between the two stages, so a null for either stage
            // leaves nothing to compare.
            if (currentStage == null || nextStage == null)
            {
                GGLog.LogWarning("Could not create building attributes, because balancing data could not be found! Type: " + buildingsType + "; Level: " + buildingLevel, LogMessageType.GamePlay);
                return new AttributeDisplayVO[] { };
            }

            // The buff is resolved for the farm type the player is currently on, not for a farm
            // passed in, and it targets XP only.
            var xpBuff = BuffService.GetGameBuff(
                BuffContextType.Construction,
                BuffHierarchyType.BuildingGroup,
                FarmService.CurrentFarmType,
                buildingBalancingData,
                BuffTargetType.Xp,
                0,
                true);

            // Four is only the initial capacity; the list grows if more rows are added.
            List<AttributeDisplayVO> attributes = new List<AttributeDisplayVO>(4);
            if (nextStage.xp.amount > 0)
            {
                // XP is the next stage's whole buffed amount, not a difference between the stages.
                attributes.Add(new AttributeDisplayVO { DisplayedValue = Localize.Number(xpBuff.ApplyTo(nextStage.xp.amount), 0), IconAssetName = "XpIcn" });
            }
            if (nextStage.storageCapacity - currentStage.storageCapacity > 0)
            {
                attributes.Add(new AttributeDisplayVO { DisplayedValue = Localize.Text("value_nominal_add", nextStage.storageCapacity - currentStage.storageCapacity), IconAssetName = "StorageIcn" });
            }
            if (nextStage.workers - currentStage.workers > 0)
            {
                attributes.Add(new AttributeDisplayVO { DisplayedValue = Localize.Text("value_nominal_add", nextStage.workers - currentStage.workers), IconAssetName = "WorkersIcn" });
            }
            // This is equivalent to checking next minus current for zero. The signed delta is
            // formatted, so going from 2 to 5 shows 3, and going from 5 to 2 shows -3.
            if (currentStage.happiness - nextStage.happiness != 0)
            {
                int happiness = nextStage.happiness - currentStage.happiness;

                string displayedNumber = LocalizeIntExtensions.ToLocalizedNumber(happiness, true);

                attributes.Add(new AttributeDisplayVO { DisplayedValue = displayedNumber, IconAssetName = "HappinessPositiveIcn" });
            }

            // Only a next-stage buff on construction time gives a row. The current stage's factor
            // counts as 0 when it has no buff. For example, a current factor of -0.1 and a next
            // factor of -0.25 give |(-0.25 + 0.1) * 100| = 15 for "value_percentage_subtract".
            if (nextStage.buff != null
                && nextStage.buff.context == buffContextType.CONSTRUCTION
                && nextStage.buff.target == buffTargetType.TIME)
            {
                double currentFactorAddition = currentStage.buff != null ? currentStage.buff.factorAddition : 0d;
                string displayedPercentage = Localize.Text("value_percentage_subtract", System.Math.Abs((nextStage.buff.factorAddition - currentFactorAddition) * 100d));
                attributes.Add(new AttributeDisplayVO { DisplayedValue = displayedPercentage, IconAssetName = "ConstructionTimeIcn" });
            }

            // This row carries only an icon and has no text.
            if (nextStage.improvementIcon != string.Empty)
            {
                attributes.Add(new AttributeDisplayVO { IconAssetName = nextStage.improvementIcon });
            }

            return attributes.ToArray();
        }

        /// <summary>
        /// Describes placing a building at buildingLevel, using that stage's absolute values rather
        /// than differences. With fromStorage set, the XP row is left out and the construction time
        /// row shows a duration of 0, but only if the stage has a positive construction time.
        /// </summary>
        public static AttributeDisplayVO[] GetConstructionAttributes(BuildingsType buildingsType, int buildingLevel, bool fromStorage)
        {
            buildingType buildingBalancingData = BalancingDataService.GetBalancingData<buildingType>((int)buildingsType);
            stageType currentStage = buildingBalancingData.GetStageType(buildingLevel);

            if (currentStage == null)
            {
                GGLog.LogWarning("Could not create building attributes, because balancing data could not be found! Type: " + buildingsType + "; Level: " + buildingLevel, LogMessageType.GamePlay);
                return new AttributeDisplayVO[] { };
            }

            var xpBuff = BuffService.GetGameBuff(
                BuffContextType.Construction,
                BuffHierarchyType.BuildingGroup,
                FarmService.CurrentFarmType,
                buildingBalancingData,
                BuffTargetType.Xp,
                0,
                true);
            // A second buff lookup for the same context, aimed at construction time. It is used
            // only in the construction time row.
            var timeBuff = BuffService.GetGameBuff(
                BuffContextType.Construction,
                BuffHierarchyType.BuildingGroup,
                FarmService.CurrentFarmType,
                buildingBalancingData,
                BuffTargetType.Time,
                0,
                true);

            List<AttributeDisplayVO> attributes = new List<AttributeDisplayVO>(4);
            if (currentStage.constructionTime > 0)
            {
                // The buffed time is clamped so that it never shows below 0. This is the only row
                // in the method that sets TextColor.
                int time = fromStorage ? 0 : Mathf.Max(timeBuff.ApplyTo(currentStage.constructionTime), 0);

                attributes.Add(new AttributeDisplayVO
                {
                    DisplayedValue = Localize.Duration(time),
                    IconAssetName = "ConstructionTimeIcn",
                    TextColor = Configurations.FarmAssetConfiguration.DefaultTextColor
                });
            }
            if (currentStage.xp.amount > 0 && !fromStorage)
            {
                attributes.Add(new AttributeDisplayVO { DisplayedValue = Localize.Number(xpBuff.ApplyTo(currentStage.xp.amount), 0), IconAssetName = "XpIcn" });
            }
            if (currentStage.storageCapacity > 0)
            {
                attributes.Add(new AttributeDisplayVO { DisplayedValue = Localize.Text("value_nominal_add", currentStage.storageCapacity), IconAssetName = "StorageIcn" });
            }
            if (currentStage.workers > 0)
            {
                attributes.Add(new AttributeDisplayVO { DisplayedValue = Localize.Text("value_nominal_add", currentStage.workers), IconAssetName = "WorkersIcn" });
            }
            if (currentStage.happiness != 0)
            {
                int happiness = currentStage.happiness;

                string displayedNumber = LocalizeIntExtensions.ToLocalizedNumber(happiness, true);

                attributes.Add(new AttributeDisplayVO { DisplayedValue = displayedNumber, IconAssetName = "HappinessPositiveIcn" });
            }
            if (currentStage.buff != null
                && currentStage.buff.context == buffContextType.CONSTRUCTION
                && currentStage.buff.target == buffTargetType.TIME)
            {
                // The absolute factor is shown. For example, a factorAddition of -0.2 is passed as
                // 20. Unlike GetBuildingAttributes, a factor of zero still produces a row.
                string displayedPercentage = Localize.Text("value_percentage_subtract", System.Math.Abs(currentStage.buff.factorAddition * 100d));
                attributes.Add(new AttributeDisplayVO { DisplayedValue = displayedPercentage, IconAssetName = "ConstructionTimeIcn" });
            }

            return attributes.ToArray();
        }

        /// <summary>
        /// Shows a single stage's absolute values as plain localized numbers, without the "add"
        /// template and without applying any buffs.
        /// </summary>
        public static AttributeDisplayVO[] GetBuildingAttributes(BuildingsType buildingsType, int buildingLevel)
        {
            buildingType buildingBalancingData = BalancingDataService.GetBalancingData<buildingType>((int)buildingsType);
            stageType stage = buildingBalancingData.GetStageType(buildingLevel);

            if (stage == null)
            {
                GGLog.LogWarning("Could not create building attributes, because balancing data could not be found! Type: " + buildingsType + "; Level: " + buildingLevel, LogMessageType.GamePlay);
                return new AttributeDisplayVO[] { };
            }

            List<AttributeDisplayVO> attributes = new List<AttributeDisplayVO>(4);
            if (stage.storageCapacity > 0)
            {
                attributes.Add(new AttributeDisplayVO { DisplayedValue = Localize.Number(stage.storageCapacity, 0), IconAssetName = "StorageIcn" });
            }
            if (stage.workers > 0)
            {
                attributes.Add(new AttributeDisplayVO { DisplayedValue = Localize.Number(stage.workers, 0), IconAssetName = "WorkersIcn" });
            }
            if (stage.happiness != 0)
            {
                attributes.Add(new AttributeDisplayVO { DisplayedValue = Localize.Number(stage.happiness, 0), IconAssetName = "HappinessPositiveIcn" });
            }
            // A factor within approximation of 0 is skipped, so no "0%" row appears.
            if (stage.buff != null
                && stage.buff.context == buffContextType.CONSTRUCTION
                && stage.buff.target == buffTargetType.TIME
                && !Mathd.Approximately(stage.buff.factorAddition, 0d))
            {
                // The percentage is turned into a localized number first and then placed into the
                // template, while the preview methods pass the raw double.
                attributes.Add(new AttributeDisplayVO { DisplayedValue = Localize.Text("value_percentage_subtract", Localize.Number(System.Math.Abs(stage.buff.factorAddition * 100d), 0)), IconAssetName = "ConstructionTimeIcn" });
            }

            return attributes.ToArray();
        }

        /// <summary>
        /// Always returns exactly one row. When the stage has positive workers, the current farm's
        /// free workers are compared with them. For example, 2 free workers against 3 needed gives
        /// requierementsMet false and a row with the values 2 and 3, drawn in NegativeColor.
        /// Otherwise the requirement is met and the row shows "none" with an empty icon name.
        /// </summary>
        public static AttributeDisplayVO[] GetDemolishRequierements(stageType stage, out bool requierementsMet)
        {
            if (stage.workers > 0)
            {
                // The free workers come from the farm currently open, whichever farm the stage
                // belongs to.
                int workersInFarm = FarmService.CurrentFarm.FreeWorkers;

                requierementsMet = stage.workers <= workersInFarm;
                string displayedValue = Localize.Text("value_proportional_value", 
                                                            Localize.Number(workersInFarm, 0),
                                                            Localize.Number(stage.workers, 0));

                return new AttributeDisplayVO[]
                {
                    new AttributeDisplayVO { IconAssetName = "WorkersIcn", DisplayedValue = displayedValue, TextColor = requierementsMet ? Configurations.FarmAssetConfiguration.DefaultTextColor : Configurations.FarmAssetConfiguration.NegativeColor }
                };
            }
            else
            {
                requierementsMet = true;
                return new AttributeDisplayVO[]
                {
                    new AttributeDisplayVO { IconAssetName = string.Empty, DisplayedValue = Localize.Text("none"), TextColor = Configurations.FarmAssetConfiguration.DefaultTextColor }
                };
            }
        }

        /// <summary>
        /// Lists what demolishing the stage gives back or takes away, with stat values negated. For
        /// example, happiness 4 shows -4, storage 100 shows -100, and workers -2 shows 2. Every row
        /// uses DefaultTextColor.
        /// </summary>
        public static AttributeDisplayVO[] GetDemolishRefundAttributes(stageType stage)
        {
            List<AttributeDisplayVO> attributes = new List<AttributeDisplayVO>(3);

            Color textColor = Configurations.FarmAssetConfiguration.DefaultTextColor;
            // A refund whose resource id or amount is zero or below is skipped. The others get the
            // sprite name of their resource type as the icon.
            foreach (demolishRefundType refund in stage.demolishRefund)
            {
                if (refund.resourceId > 0 && refund.amount > 0)
                {
                    attributes.Add(new AttributeDisplayVO
                    {
                        DisplayedValue = LocalizeIntExtensions.ToLocalizedNumber(refund.amount, true),
                        IconAssetName = ((ResourcesType)refund.resourceId).GetSpriteName(),
                        TextColor = textColor
                    });
                }
            }

            if (stage.happiness != 0)
            {
                attributes.Add(new AttributeDisplayVO
                {
                    DisplayedValue = LocalizeIntExtensions.ToLocalizedNumber(stage.happiness * -1, true),
                    IconAssetName = "HappinessPositiveIcn",
                    TextColor = textColor
                });
            }

            // Workers give a row only when the stage value is negative, which turns into a
            // positive displayed number.
            if (stage.workers < 0)
            {
                attributes.Add(new AttributeDisplayVO
                {
                    DisplayedValue = LocalizeIntExtensions.ToLocalizedNumber(stage.workers * -1, true),
                    IconAssetName = "WorkersIcn",
                    TextColor = textColor
                });
            }
            if (stage.storageCapacity > 0)
            {
                attributes.Add(new AttributeDisplayVO
                {
                    DisplayedValue = LocalizeIntExtensions.ToLocalizedNumber(stage.storageCapacity * -1, true),
                    IconAssetName = "StorageIcn",
                    TextColor = textColor
                });
            }

            return attributes.ToArray();
        }
    }
}
