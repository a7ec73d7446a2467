/*
 * Binds the generic container to rewards: each RewardComponent is set up directly from its
 * IRewardVO.
 */
namespace PELSALIA.AoK
{
    public class RewardContainerComponent : ASelfManagingUIContainer<RewardComponent, IRewardVO>
    {
        protected override void SetupComponent(RewardComponent component, IRewardVO vo)
            => component.Setup(vo);
    }
    
}
