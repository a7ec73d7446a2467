/*
 * Extends the generic pool with a list of pellets currently handed out, which the controller
 * searches for overlaps and dialog matches. A pellet is added on get and removed on return.
 */
using System.Collections.Generic;

namespace PELSALIA.AoK
{

public class RewardPelletPool : AGenericPool<RewardPelletComponent>
{
    public List<RewardPelletComponent> ActivePellets { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        ActivePellets = new List<RewardPelletComponent>();
    }

    public override RewardPelletComponent GetElementFromPool()
    {
        var component = base.GetElementFromPool();
        ActivePellets.Add(component);
        return component;
    }

    public override void ReturnToPool(RewardPelletComponent element)
    {
        base.ReturnToPool(element);
        ActivePellets.Remove(element);
    }
}

}
