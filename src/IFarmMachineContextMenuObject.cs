/*
 * Outskirt context menu target that also lists the resources it accepts as fuel.
 */
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
  public interface IFarmMachineContextMenuObject : IOutskirtContextMenuObject
  {
    IList<ResourcesType> AllowedFuels { get; }
  }
}
