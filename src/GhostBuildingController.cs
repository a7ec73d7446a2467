/*
 * Connects the ghost building to whichever placement service is currently set, using this
 * component's active state as the switch. Assigning GhostService deactivates and reactivates the
 * object, so OnDisable unhooks the old service before OnEnable hooks the new one. OnEnable asks
 * the service to enable the ghost. If it accepts, OnEnable routes placeability and rotation
 * callbacks to the ghost, feeds the ghost's position changes back to the service, shows the ghost
 * and centers the camera on it.
 */
using PELSALIA.AoK.Generated.Balancing;
using IsoTools;
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace PELSALIA.AoK
{
    public class GhostBuildingController : MonoBehaviour
    {
        [SerializeField] private GhostBuilding ghostBuilding;

        private IGhostBuildingService ghostService;

        public IGhostBuildingService GhostService
        {
            set
            {
                // The object is deactivated before the field is cleared, so OnDisable still sees
                // the old service and can deregister it.
                if (value == null)
                {
                    gameObject.SetActive(false);
                    ghostService = null;
                }
                else
                {
                    // The old service is unhooked through OnDisable before the new value is
                    // stored. Setting the same service again leaves an active object untouched.
                    if (ghostService != value)
                        gameObject.SetActive(false);
                    ghostService = value;
                    gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Registers with SceneInfoService and creates a ghost if none is assigned. It then starts
        /// inactive, so nothing is hooked until a service is set.
        /// </summary>
        private void Awake()
        {
            SceneInfoService.Register(this);
            if (ghostBuilding == null)
            {
                ghostBuilding = new GameObject("GhostBuilding", typeof(GhostBuilding)).GetComponent<GhostBuilding>();
            }
            gameObject.SetActive(false);
        }

        private void OnEnable()
        {
            if (ghostService == null)
                return;

            // A refused Enable clears the service, so the later OnDisable does nothing and Disable
            // is never called for it.
            if (ghostService.Enable(ghostBuilding))
            {
                ghostService.RegisterPlaceableChangedHandler(ghostBuilding.OnPlaceableChanged);
                ghostService.RegisterRotationChangedHandler(ghostBuilding.OnRotationChanged);
                ghostBuilding.OnPositionChanged += ghostService.PositionChanged;
                ghostBuilding.gameObject.SetActive(true);

                // The camera target is the ghost's position plus half of its iso size converted to
                // screen space, which is roughly the footprint center.
                var focusPos = ghostBuilding.transform.position;
                var size = IsoWorld.Instance.IsoToScreen(ghostBuilding.size);
                focusPos.x += size.x * 0.5f;
                focusPos.y += size.y * 0.5f;

                CameraService.MainCamera.Focus(focusPos);
            }
            else
            {
                ghostService = null;
            }
        }

        private void OnDisable()
        {
            if (ghostService == null)
                return;

            // Undoes each subscription made in OnEnable, hides the ghost, then lets the service
            // run its own teardown.
            ghostService.DeregisterPlaceableChangedHandler(ghostBuilding.OnPlaceableChanged);
            ghostService.DeregisterRotationChangedHandler(ghostBuilding.OnRotationChanged);
            ghostBuilding.OnPositionChanged -= ghostService.PositionChanged;
            ghostBuilding.gameObject.SetActive(false);
            ghostService.Disable();
        }

        private void OnDestroy()
        {
            ghostBuilding.gameObject.SetActive(false);
            SceneInfoService.Remove<GhostBuildingController>();
        }
    }
}
