/*
 * Pooled UI item that shows one reward by passing its picture name, description and tooltip text
 * to an AttributeWidget.
 */
using TMPro;
using UnityEngine;

namespace PELSALIA.AoK {
public class RewardComponent : AGameObjectPoolable {
    #region Inspector
    [SerializeField] private AttributeWidget attributeWidget;
    #endregion
    
    public void Setup(IRewardVO vo) {
        attributeWidget.Setup(vo.PicName, vo.Description);
        attributeWidget.SetTooltipText(vo.TooltipText);
    }
}
}
