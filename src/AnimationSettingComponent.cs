/*
 * Shows or hides its own GameObject to match the animations setting, applying the current value in
 * Awake and following later changes until it is destroyed.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
  public class AnimationSettingComponent : MonoBehaviour
  {
    private void Awake()
    {
      // The listener is added in Awake and removed in OnDestroy, not tied to enable and disable,
      // so it stays subscribed while the object is hidden and can show it again.
      SettingsService.SettingChanged += OnAnimationSettingChanged;
      
      UpdateGameObjectActiveStatus(SettingsService.GetSetting(GameSettings.SettingsAnimations));
    }

    private void OnDestroy()
    {
      SettingsService.SettingChanged -= OnAnimationSettingChanged;
    }

    private void OnAnimationSettingChanged(GameSettings setting, bool value)
    {
      if (setting == GameSettings.SettingsAnimations)
      {
        UpdateGameObjectActiveStatus(value);
      }
    }
    
    private void UpdateGameObjectActiveStatus(bool value) => gameObject.Enable(value);
  }
}
