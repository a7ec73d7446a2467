/*
 * Button widget adding an optional discount label whose text is set only when the label is
 * assigned.
 */
using System;
using Core;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace PELSALIA.AoK
{
  [Serializable]
  public class DiscountButtonWidget : ButtonWidget
  {
    [SerializeField]
    private TMP_Text discountText;

    public void SetDiscountText(string localizedText)
    {
      if (discountText != null)
      {
        discountText.text = localizedText;
      }
    }
  }
}
