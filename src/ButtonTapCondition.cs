/*
 * A NodeCanvas condition that stays false until the bound button is clicked. On the next check
 * after the click, it removes its click listener, deactivates the listed objects and the optional
 * single object, and returns true.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
  [Category("AoK")]
  public class ButtonTapCondition : ConditionTask
  {
    public BBParameter<Button> ContinueButton = null;
    public BBParameter<GameObject> SingleObjectToDeactivate = null;
    public BBParameter<List<GameObject>> ObjectsToDeactivate = null;

    /// <summary>
    /// Set by the click listener and never reset, so after one tap every later check also returns
    /// true.
    /// </summary>
    private bool ButtonTapped = false;

    /// <summary>
    /// The listener is attached once here; returning null reports that initialization succeeded.
    /// </summary>
    protected override string OnInit()
    {
      ContinueButton.value.onClick.AddListener(OnContinueButtonTapped);
      return null;
    }

    private void OnContinueButtonTapped()
    {
      ButtonTapped = true;
    }

    protected override bool OnCheck()
    {
      if (ButtonTapped)
      {
        ContinueButton.value.onClick.RemoveListener(OnContinueButtonTapped);

        var objects = ObjectsToDeactivate.value;
        for (int i = 0; i < objects.Count; i++)
        {
          objects[i].SetActive(false);
        }

        if (SingleObjectToDeactivate.value != null)
        {
          SingleObjectToDeactivate.value.SetActive(false);
        }

        return true;
      }

      return false;
    }
  }
}
