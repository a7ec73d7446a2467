/*
 * Holds one stage row of the farm machine info table, as read by FarmMachineInfoCellView.
 */
namespace PELSALIA.AoK
{
    public class FarmMachineInfoVO : AEnhancedScrollerCellVO<FarmMachineInfoVO>
    {
        public int Level;
        public bool IsHighlighted;
        public string[] LocalizedValueTexts;

        public override string MiniDebugInfo => Level.ToString();


        /// <summary>
        /// Rows count as the same entry when their levels match, whatever their content.
        /// </summary>
        public override bool IsSameDataSet(FarmMachineInfoVO otherVO)
        {
            return Level == otherVO.Level;
        }


        public override bool Equals(FarmMachineInfoVO otherVO)
        {
            // The text array is compared by reference, so a newly built array with equal texts
            // still counts as changed.
            return otherVO != null && otherVO.Level == Level && otherVO.IsHighlighted == IsHighlighted &&
                   otherVO.LocalizedValueTexts == LocalizedValueTexts;
        }


        public override void Copy(FarmMachineInfoVO otherVO)
        {
            Level = otherVO.Level;
            IsHighlighted = otherVO.IsHighlighted;
            LocalizedValueTexts = otherVO.LocalizedValueTexts;
        }
    }
}
