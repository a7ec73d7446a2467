/*
 * Serializable bundle of references to a dialog frame's header, currency counters, close and
 * add-currency buttons, footer and tabs, exposed through read-only properties for dialogs to fill
 * and wire. Its one behaviour shows or hides both currency containers together, skipping any that
 * is unassigned.
 */
using System;
using Core;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
  [Serializable]
  public class DialogFrameWidget
  {
    [SerializeField]
    private GameObject dollarContainer;
    
    [SerializeField]
    private GameObject goldContainer;

    [SerializeField]
    private TMP_Text headerField;

    [SerializeField]
    private TMP_Text farmDollarTextField;

    [SerializeField]
    private TMP_Text goldTextField;

    [SerializeField]
    private Button closeButton;
    
    [SerializeField]
    protected Button addGoldButton;
    
    [SerializeField]
    protected Button addFarmDollarButton;

    [SerializeField]
    protected RectTransform footer;
    
    /// <summary>
    /// Public field, so unlike the other references callers can reassign it, not just read it.
    /// </summary>
    [SerializeField]
    public TabsWidget Tabs;

    public TMP_Text HeaderText => headerField;
    public TMP_Text GoldDollarText => goldTextField;
    public TMP_Text FarmDollarText => farmDollarTextField;
    public Button AddFarmDollarButton => addFarmDollarButton;
    public Button AddGoldButton => addGoldButton;
    public Button CloseButton => closeButton;

    public RectTransform Footer => footer;

    public void SetCurrenciesVisibility(bool visibility)
    {
      if (dollarContainer != null)
      {
        dollarContainer.SetActive(visibility);
      }
      if (goldContainer != null)
      {
        goldContainer.SetActive(visibility);
      }
    }
  }
}
