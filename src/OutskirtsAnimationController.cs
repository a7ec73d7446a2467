/*
 * Bobs animated outskirt buildings up and down: each frame every collected building's holder is
 * placed at its recorded start position plus a vertical offset taken from animationCurve. The
 * buildings are gathered from SceneInfoService when the component is enabled with the animations
 * setting on, or when that setting is switched on later; turning the setting off or disabling the
 * component puts every holder back at its start position. Each building starts at a random phase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class OutskirtsAnimationController : MonoBehaviour
    {
        [SerializeField]
        private float speed = 0.3f;

        [SerializeField]
        private float maxVariance = 1f;

        [SerializeField]
        private AnimationCurve animationCurve;

        /// <summary>
        /// Replaced by the SceneInfoService list on each rebuild; outskirtsListCount keeps its
        /// size, and a zero count tells OnSettingsChanged that no rebuild has happened since the
        /// last disable.
        /// </summary>
        private List<OutskirtBuildingController> outskirtsList = new List<OutskirtBuildingController>();
        private readonly List<OutskirtAnimationData> outskirtAnimationList = new List<OutskirtAnimationData>();

        private int outskirtsListCount;
        private bool IsEnabled;

        private void OnEnable()
        {
            SettingsService.SettingChanged += OnSettingsChanged;
            if (SettingsService.GetSetting(GameSettings.SettingsAnimations))
            {
                IsEnabled = true;
                UpdateOutskirtAnimationList();
            }
        }

        private void OnSettingsChanged(GameSettings setting, bool isEnabled)
        {
            if (setting == GameSettings.SettingsAnimations)
            {
                if (isEnabled && !IsEnabled)
                {
                    IsEnabled = true;
                    // The list is rebuilt only when nothing was collected yet; otherwise the
                    // stored start positions are kept and animation resumes from them.
                    if (outskirtsListCount == 0)
                    {
                        UpdateOutskirtAnimationList();
                    }
                }

                if (!isEnabled && IsEnabled)
                {
                    IsEnabled = false;
                    ResetOutskirtsPositions();
                }
            }
        }

        private void OnDisable()
        {
            SettingsService.SettingChanged -= OnSettingsChanged;
            
            // Positions are reset before the lists are cleared, because the reset walks
            // outskirtAnimationList to find each holder.
            ResetOutskirtsPositions();
            
            outskirtsListCount = 0;
            outskirtAnimationList.Clear();
            outskirtsList.Clear();
        }

        private void UpdateOutskirtAnimationList()
        {
            outskirtsList = SceneInfoService.Get<List<OutskirtBuildingController>>();
            outskirtsListCount = outskirtsList.Count;

            outskirtAnimationList.Clear();
            for (int i = 0; i < outskirtsList.Count; i++)
            {
                OutskirtBuildingController controller = outskirtsList[i];
                // Buildings that are not animated or have no BuildingHolder are skipped, so Update
                // never touches them.
                if(!controller.IsAnimated || controller.BuildingHolder == null)
                {
                    continue;
                }

                OutskirtAnimationData data = new OutskirtAnimationData
                {
                    outskirtBuildingController = controller,
                    animationOffset = UnityEngine.Random.Range(0f, 1f),
                    startPosition = controller.BuildingHolder.transform.position
                };

                outskirtAnimationList.Add(data);
            }
        }

        private void Update()
        {
            // While a full-screen dialog is visible the buildings freeze where they are instead of
            // being reset.
            if (!IsEnabled || UIService.FullScreenDialogVisible)
            {
                return;
            }

            float delta = Time.deltaTime * speed;
            for (int i = 0; i < outskirtAnimationList.Count; i++)
            {
                OutskirtAnimationData animationData = outskirtAnimationList[i];
                animationData.animationOffset += delta;

                // Keeps the phase inside 0 to 1 for the curve: an offset of 1.25 becomes 0.25. A
                // value of exactly 1 is left as is until it grows past 1.
                if (animationData.animationOffset > 1f)
                {
                    animationData.animationOffset -= (float)Math.Truncate(animationData.animationOffset);
                }

                // With maxVariance 1 and a curve value of 0.5 the holder sits 0.5 units above its
                // start height; x and z stay at the start position.
                float y = maxVariance * animationCurve.Evaluate(animationData.animationOffset);

                var targetTransform = animationData.outskirtBuildingController.BuildingHolder.transform;
                targetTransform.position = new Vector3(animationData.startPosition.x, animationData.startPosition.y + y, animationData.startPosition.z);
                outskirtAnimationList[i] = animationData;
            }
        }

        private void ResetOutskirtsPositions()
        {
            for (int i = 0; i < outskirtAnimationList.Count; i++)
            {
                OutskirtAnimationData data = outskirtAnimationList[i];
                if(data.outskirtBuildingController != null)
                {
                    // The reset moves the BuildingHolder's transform, the same one Update moves.
                    data.outskirtBuildingController.BuildingHolder.transform.position = data.startPosition;
                }
            }
        }
    }
}
