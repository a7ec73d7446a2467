/*
 * Scroller cell value object for one reward: icon name, description, tooltip text and text
 * material.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
  public class RewardVO : AEnhancedScrollerCellVO<RewardVO>, IRewardVO, ITooltipVO
  {
    public string PicName { get; set; }

    public string Description { get; set; }
    
    public string TooltipText { get; set; }
    
    public Material Material { get; set; }

    public override string MiniDebugInfo => PicName;

    /// <summary>
    /// Two rewards are the same entry when their picture names match.
    /// </summary>
    public override bool IsSameDataSet(RewardVO otherVO)
    {
      return PicName == otherVO.PicName;
    }

    /// <summary>
    /// TooltipText is ignored here and in Copy; neither method checks for a null argument.
    /// </summary>
    public override bool Equals(RewardVO otherVO)
    {
      return PicName == otherVO.PicName
             && Description == otherVO.Description
             && Material == otherVO.Material;
    }

    public override void Copy(RewardVO otherVO)
    {
      PicName = otherVO.PicName;
      Description = otherVO.Description;
      Material = otherVO.Material;
    }
  }
}
