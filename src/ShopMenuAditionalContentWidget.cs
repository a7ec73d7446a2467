/*
 * Wraps one footer slot made of a button, text, image and container, each null-checked before use,
 * and reports clicks as an int Id that the owner assigns. The owner calls OnEnable and OnDisable
 * with the same callback to attach and detach both the button listener and the ButtonClicked
 * subscriber. Passing null adds or removes no subscriber.
 */
namespace PELSALIA.AoK {
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Generated.Balancing;

[Serializable]
public class ShopMenuAditionalContentWidget
{
    [SerializeField]
    Button button;
    [SerializeField]
    TMP_Text text;
    [SerializeField]
    Image image;
    [SerializeField]
    GameObject container;

    public event Action<int> ButtonClicked;

    public int Id { get; set; }

    public void OnEnable(Action<int> onClicked = null)
    {
        if (button != null)
        {
            button.onClick.AddListener(OnButtonClicked);
        }

        ButtonClicked += onClicked;
    }

    public void OnDisable(Action<int> onClicked = null)
    {
        if (button != null)
        {
            button.onClick.RemoveListener(OnButtonClicked);
        }

        ButtonClicked -= onClicked;
    }

    public void SetButtonActive(bool active)
    {
        if (button != null)
        {
            button.gameObject.SetActive(active);
        }
    }

    void SetImageActive(bool active)
    {
        if (image != null)
        {
            image.gameObject.SetActive(active);
        }
    }

    void SetTextActive(bool active)
    {
        if (text != null)
        {
            text.gameObject.SetActive(active);
        }
    }
    
    /// <summary>
    /// With a container the whole slot toggles at once. Without one, the button, image and text are
    /// toggled one by one.
    /// </summary>
    public void SetActive(bool active)
    {
        if (container != null)
        {
            container.SetActive(active);
        }
        else
        {
            SetButtonActive(active);
            SetImageActive(active);
            SetTextActive(active);
        }
    }

    public void SetText(string localizedText)
    {
        if (text != null)
        {
            text.text = localizedText;
        }
    }

    public void SetSprite(string spriteName, Action doneCallback = null, Action failCallback = null)
    {
        if (image != null)
        {
            SpriteService.ApplySprite(spriteName, ref image, true, doneCallback, failCallback);
        }
    }

    /// <summary>
    /// Raises ButtonClicked with the Id current at click time, so changing the Id later routes
    /// later clicks to the new value.
    /// </summary>
    void OnButtonClicked()
    {
        ButtonClicked.Dispatch(Id);
    }
}
}
