/*
 * Invokes a serialized UnityEvent either on pointer down or on pointer up, as clickType selects,
 * never on both; with any other clickType value neither handler fires it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
  public class ClickableUIComponent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
  {
    [SerializeField]
    private ClickTypes clickType;
    
    [SerializeField]
    private UnityEvent onClick;
    
    private UnityEvent OnClick => onClick;

    public void OnPointerDown(PointerEventData eventData)
    {
      if (clickType != ClickTypes.CLICK_DOWN)
      {
        return;
      }
      OnClick?.Invoke();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
      if (clickType != ClickTypes.CLICK_UP)
      {
        return;
      }
      OnClick?.Invoke();
    }
  }
}
