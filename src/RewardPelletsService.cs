/*
 * The static entry point for reward pellets. Each DropPellet overload resolves a position and
 * raises PelletDroped, which the controller turns into an animated pellet. A zero value is ignored
 * unless dropIfEmpty is set.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
public static class RewardPelletsService
{
    public delegate void PelletDropedHandler(string name, long value, Vector3 position, string identifier, bool plusIcon);

    public static event PelletDropedHandler PelletDroped;

    public static void DropPellet(string name, long value, Vector3 position, string identifier = null, bool plusIcon = false, bool dropIfEmpty = false)
    {
        if (value == 0 && dropIfEmpty == false) return;
        PelletDroped?.Invoke(name, value, position, identifier, plusIcon);
    }

    public static void DropPellet(string name, long value, string identifier = null, bool plusIcon = false, bool dropIfEmpty = false)
    {
        if (value == 0 && dropIfEmpty == false) return;

        if (string.IsNullOrEmpty(identifier))
        {
            // With no identifier, the pellet drops at the main camera position with z set to 100.
            // With an identifier, it uses zero, which the screen pellet applies as its anchored
            // position.
            var windowDropPosition = CameraService.MainCamera.CameraPosition;
            windowDropPosition.z = 100f;
            DropPellet(name, value, windowDropPosition, identifier, plusIcon, dropIfEmpty);
        }
        else
        {
            DropPellet(name, value, Vector3.zero, identifier, plusIcon, dropIfEmpty);
        }
    }
  
    public static void DropPellet(string name, long value, BuildingData building, bool plusIcon = false, bool dropIfEmpty = false)
    {
        if (value == 0 && dropIfEmpty == false) return;

        if (building != null)
        {
            // The grid position plus the extents, swapped when rotated, converted from iso to
            // screen. Example: extents 2 by 3 rotated give an offset of (3, 2). A null identifier
            // makes it a world pellet.
            var screenPosition = new Vector3(building.GridPosition.x, building.GridPosition.y);
            var extend = building.IsRotated ? 
                new Vector3(building.YExtent, building.XExtent) :
                new Vector3(building.XExtent, building.YExtent);

            var result = IsoTools.IsoWorld.Instance.IsoToScreen(screenPosition + IsoTools.Internal.IsoUtils.Vec3FromXY(extend.x, extend.y));
            PelletDroped?.Invoke(name, value, result, null, plusIcon);
        }
        else
        {
            DropPellet(name, value, string.Empty, plusIcon);
        }
    }
}

}
