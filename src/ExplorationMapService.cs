/*
 * Controls entry to the exploration map and the watchtower indicator that marks the map as not yet
 * visited. The indicator is visible only when the player's level has reached the watchtower
 * restriction level and a PlayerPrefs flag is still unset. From the main farm, EnterMap first
 * requests farm info from the server. On success it sets the flag, hides the indicator and
 * switches state. From any other scene it returns to the main farm state.
 */
using System;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using UnityEngine;

namespace PELSALIA.AoK {
    public static class ExplorationMapService {
        /// <summary>
        /// Dispatched if the indicator should change its visibility state.
        /// </summary>
        public static event Action<bool> WatchtowerIndicatorVisibilityChanged;

        private static bool IsRestricted() {
            // Restricted while the level is strictly below the required level; at exactly that
            // level the feature is open.
            return PlayerService.MyPlayer.Level <
                   FeatureRestrictionService.GetRestrictionLevel(RestrictedFeature.Watchtower);
        }

        private static void MarkAsSeen() {
            // The flag is written and saved only once; later calls just dispatch the hide event
            // again.
            if (!PlayerPrefs.HasKey("AlreadyVisitedExplorationMap")) {
                PlayerPrefs.SetInt("AlreadyVisitedExplorationMap", 1);
                PlayerPrefs.Save();
            }

            WatchtowerIndicatorVisibilityChanged.Dispatch(false);
        }

        public static bool GetIndicatorVisibility() {
            return !IsRestricted() &&
                   !PlayerPrefs.HasKey("AlreadyVisitedExplorationMap");
        }

        public static void EnterMap() {
            switch (LoadingModel.CurrentScene) {
                case SceneType.MainFarm:
                    // The state change waits for the server's success callback; on failure the
                    // player stays on the farm and the indicator is unchanged.
                    ExplorationMapInfoServerAction.Send(PlayerModel.MyPlayerId, () => {
                        MarkAsSeen();
                        AppStateService.GoToExplorationMapState();
                    });
                    break;
                default:
                    AppStateService.GoToIsoGameState(FarmsType.MainFarm);
                    break;
            }
        }
    }
}
