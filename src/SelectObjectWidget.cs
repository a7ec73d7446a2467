/*
 * Draws a selectable object tile: border and background sprites for selection, title, preview
 * icon, lock state, badges, overlay icon, amount and an info button whose hover raises
 * InfoButtonEnter with the item's index. Several setters skip unassigned fields, though the amount
 * setters and SetIcon use their fields directly. SetDefaultBackgroundSprite changes the sprite
 * that unselecting restores, and GetTooltipPosition gives a fallback anchor for tooltips.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace PELSALIA.AoK {
[Serializable]
public class SelectObjectWidget : ASelectItemWidget {
    /// <summary>
    /// defaultBackgroundSprite is what SetUnselectedView restores, and SetDefaultBackgroundSprite
    /// can replace it at runtime.
    /// </summary>
    [SerializeField] protected Sprite defaultBackgroundSprite;
    [SerializeField] protected Sprite selectedBorderSprite;
    [SerializeField] protected Sprite selectedBackgroundSprite;

    #region Inspector
    [SerializeField] Image border;
    [SerializeField] Image background;
    [SerializeField] Image shine;
    [SerializeField] TMP_Text title;
    [SerializeField] Image lockIcon;
    [SerializeField] Image lockBackground;
    [SerializeField] Image overlayIconImage;
    [SerializeField] GameObject badgeDecorationIcon;
    [SerializeField] Image badgeIcon;
    [SerializeField] InfoButton infoButton;
    [SerializeField] protected PreviewImageWidget preview;
    [SerializeField] TMP_Text amount;
    [SerializeField] bool useGreyScalingOnLock;
    #endregion
    
    public event Action<int> InfoButtonEnter;

    /// <summary>
    /// The info button handlers added here are removed again in Destroy.
    /// </summary>
    public override void Setup(int index) {
        base.Setup(index);
        if (infoButton != null) {
            infoButton.Enter += OnInfoButtonEnter;
            infoButton.Exit += OnInfoButtonExit;
        }
    }

    public override void Destroy() {
        base.Destroy();
        if (infoButton != null) {
            infoButton.Enter -= OnInfoButtonEnter;
            infoButton.Exit -= OnInfoButtonExit;
        }
    }

    protected override void SetSelectedView() {
        if (border != null) {
            border.Enable(true);
            border.sprite = selectedBorderSprite;
        }

        // Without a selected background sprite the current background is kept while selected.
        if (background != null && selectedBackgroundSprite != null) {
            background.sprite = selectedBackgroundSprite;
        }
    }

    protected override void SetUnselectedView() {
        if (border != null) {
            border.Enable(false);
            border.sprite = null;
        }

        if (background != null) {
            background.sprite = defaultBackgroundSprite;
        }
    }

    public void SetTitle(string newTitle) {
        if (title != null) {
            title.text = newTitle;
        }
    }

    public void SetIcon(string iconName) => preview.Setup(iconName);

    public void SetBadgeDecorationActive(bool shouldActivate) {
        if (badgeDecorationIcon == null) {
            return;
        }

        // SetActive is called only when the state actually changes.
        if (!badgeDecorationIcon.activeSelf && shouldActivate) {
            badgeDecorationIcon.SetActive(true);
        } else if (badgeDecorationIcon.activeSelf && !shouldActivate) {
            badgeDecorationIcon.SetActive(false);
        }
    }

    public void SetBadgeIcon(string badgeIconName) {
        if (badgeIcon == null) {
            return;
        }
        
        // A null or empty name hides the badge without touching its sprite.
        var shouldActivate = !string.IsNullOrEmpty(badgeIconName);

        if (shouldActivate) {
            SpriteService.ApplySprite(badgeIconName, ref badgeIcon);
        }
        
        badgeIcon.gameObject.SetActive(shouldActivate);
    }

    /// <summary>
    /// Falls back to the tooltip anchor when no badge image is assigned.
    /// </summary>
    public Vector3 BadgeIconPosition => badgeIcon != null ? badgeIcon.transform.position : GetTooltipPosition();

    /// <summary>
    /// Zero is shown as empty text unless displayIfZero is set: SetAmount(0) clears the field,
    /// SetAmount(0, true) shows the localized 0.
    /// </summary>
    public void SetAmount(long newAmount, bool displayIfZero = false) {
        if (newAmount == 0 && !displayIfZero) {
            amount.text = string.Empty;
            return;
        }

        amount.text = Core.Localization.Localize.Number(newAmount);
    }

    public void SetAmountAsText(string localizedText) => amount.text = localizedText;

    /// <summary>
    /// The callback copies the sprite now on background into defaultBackgroundSprite, so later
    /// unselecting restores this one.
    /// </summary>
    public void SetDefaultBackgroundSprite(string assetName)
        => SpriteService.ApplySprite(assetName, ref background, 
            doneCallback: () => this.defaultBackgroundSprite = background.sprite);
    
    public void SetShineActive(bool shouldActivate) {
        if (shine != null) {
            shine.Enable(shouldActivate);
        }
    }

    public void IsLocked(bool locked) {
        if (lockIcon != null) {
            lockIcon.Enable(locked);
        }

        if (useGreyScalingOnLock) {
            // Grey-scaling touches preview only when useGreyScalingOnLock is set in the inspector.
            preview.ChangeMaterial(locked ? Configurations.FarmAssetConfiguration.GreyScaleMaterial : null);
        }

        if (lockBackground != null) {
            lockBackground.Enable(locked); 
        }
    }

    public void SetOverlayIcon(string assetName) {
        if (overlayIconImage != null) {
            SpriteService.ApplySprite(assetName, ref overlayIconImage);
        }
    }

    public void DeactivateOverlayIcon() {
        if (overlayIconImage != null) {
            overlayIconImage.Enable(false);
        }
    }

    /// <summary>
    /// Fallback order is border, background, click area, lock icon, then the origin when none is
    /// assigned.
    /// </summary>
    public Vector3 GetTooltipPosition() {
        if (border != null)
            return border.transform.position;

        if (background != null)
            return background.transform.position;
        
        if (clickArea != null)
            return clickArea.transform.position;

        return lockIcon != null ? lockIcon.transform.position : Vector3.zero;
    }
    
    private void OnInfoButtonEnter() => InfoButtonEnter.Dispatch(Index);

    /// <summary>
    /// Static because hiding the info box needs no item state; Exit carries no index.
    /// </summary>
    static void OnInfoButtonExit() => TooltipService.HideInfoBox();
}
}
