/*
 * Passes a production state to every SpineProductionAnimation and decides whether the animal
 * trigger component runs. SetAnimationValue forwards the state, skipping null entries. Separately,
 * all skeletons are paused, meaning disabled, while the animations setting is off or a full-screen
 * dialog is visible. Pausing is refreshed at Start and on each change to either condition. Setting
 * changes are followed from Awake to OnDestroy, but full-screen changes only while the component
 * is enabled.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
  public class AnimatorComponent : MonoBehaviour
  {
    [SerializeField] private SpineProductionAnimation[] spineProductionAnimations;
    [SerializeField] private AnimalAnimatorTriggerComponent animalAnimatorTriggerComponent;
    [SerializeField] private ProductionState[] randomizeOnState;

    private static bool ShouldDisplayAnimations =>
      SettingsService.GetSetting(GameSettings.SettingsAnimations) && !UIService.FullScreenDialogVisible;
    
    public void Awake()
    {
      SettingsService.SettingChanged += OnSettingsChanged;
    }

    public void Start()
    {
      RefreshAnimationsVisibility();
    }

    private void RefreshAnimationsVisibility()
    {
      SetPauseProductionAnimations(!ShouldDisplayAnimations);
    }

    private void SetPauseProductionAnimations(bool pause)
    {
      for (int i = spineProductionAnimations.Length, n = 0; n < i; n++)
      {
        spineProductionAnimations[n].Pause(pause);
      }
    }

    public void OnEnable()
    {
      UIService.FullScreenVisibleChanged += OnFullScreenVisibleChanged;
    }

    public void OnDisable()
    {
      UIService.FullScreenVisibleChanged -= OnFullScreenVisibleChanged;
    }

    public void OnDestroy()
    {
      RefreshAnimationsVisibility();
      
      SettingsService.SettingChanged -= OnSettingsChanged;
    }

    private void OnSettingsChanged(GameSettings setting, bool value)
    {
      if (setting == GameSettings.SettingsAnimations)
      {
        RefreshAnimationsVisibility();
      }
    }
    
    private void OnFullScreenVisibleChanged(bool isFullScreenVisible) => RefreshAnimationsVisibility();

    public void SetAnimationValue(ProductionState value)
    {
      for (var i = 0; i < spineProductionAnimations.Length; ++i)
      {
        var animation = spineProductionAnimations[i];
        if (animation == null)
        {
          continue;
        }

        animation.SetProductionState(value);
      }

      // An empty randomizeOnState leaves the trigger component as it was. Otherwise, with a single
      // listed state S, passing S enables the component and any other value disables it.
      if (randomizeOnState.Length > 0)
      {
        var randomize = false;
        for (var i = 0; i < randomizeOnState.Length; ++i)
        {
          if (value == randomizeOnState[i])
          {
            randomize = true;
            break;
          }
        }

        animalAnimatorTriggerComponent.enabled = randomize;
      }
    }
  }
}
