/*
 * Serializable wrapper around an optional Button, its TMP label and a lock overlay, letting
 * callers set sprite, text, visibility, lock state and click listeners without null checks of
 * their own. Each method does nothing when its target reference is unassigned.
 */
using System;
using Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

namespace PELSALIA.AoK
{
  [Serializable]
  public class ButtonWidget
  {
    [SerializeField]
    private Button button;

    [SerializeField]
    private TMP_Text text;

    [SerializeField]
    private Image lockedImage;

    public void SetButtonImage(Sprite sprite)
    {
      if (button != null && button.targetGraphic != null)
      {
        button.image.sprite = sprite;
      }
    }

    public void SetText(string localizedText)
    {
      if (text != null)
      {
        text.text = localizedText;
      }
    }

    public void SetActive(bool active)
    {
      if (button != null)
      {
        button.gameObject.Enable(active);
      }
    }
    /// <summary>
    /// Lock is shown one of two ways: with a lock image assigned, only that image's visibility
    /// changes and the button stays clickable; only without it is interactable switched off.
    /// </summary>
    public void SetLocked(bool isLocked)
    {
      if (lockedImage != null)
      {
        lockedImage.gameObject.Enable(isLocked);
      }
      else if (button != null)
      {
        button.interactable = !isLocked;
      }
    }
      
    public void AddButtonListener(UnityAction call)
    {
      if (button != null)
      {
        button.onClick.AddListener(call);
      }
    }

    public void RemoveButtonListener(UnityAction call)
    {
      if (button != null)
      {
        button.onClick.RemoveListener(call);
      }
    }

    public void RemoveAllButtonListener()
    {
      if (button != null)
      {
        button.onClick.RemoveAllListeners();
      }
    }

    public Transform ButtonTransform => button != null ? button.transform : null;
  }
}
