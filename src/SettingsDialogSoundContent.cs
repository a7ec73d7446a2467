/*
 * Drives the settings dialog's toggle rows for music, interaction sound, animations and
 * notifications, along with the personalised-ads toggle and the privacy and terms links. Load
 * caches the typed definition and localizes the ads labels. Show hooks up the click listeners and
 * paints each row from SettingsService with a forced refresh, and Hide removes the same listeners.
 * A click flips the stored setting, and the matching Change...Display method picks the on or off
 * label and passes it to ChangeButtonState, which swaps sprites, text and font material. Every
 * visual change reads sprites and materials from definition, so Load must run before Show.
 */
namespace PELSALIA.AoK {
public class SettingsDialogSoundContent : ADialogContent {
    [UnityEngine.SerializeField]
    UnityEngine.UI.Button musicSettingsButton;
    [UnityEngine.SerializeField]
    UnityEngine.UI.Button interactionSoundSettingsButton;
    [UnityEngine.SerializeField]
    UnityEngine.UI.Button animationsSettingsButton;
    [UnityEngine.SerializeField]
    UnityEngine.UI.Button notificationsSettingsButton;
    [UnityEngine.SerializeField]
    UnityEngine.UI.Button privacyPolicyButton;
    [UnityEngine.SerializeField]
    UnityEngine.UI.Button termsAndConditionsButton;
    [UnityEngine.SerializeField]
    UnityEngine.UI.Button personalisedAdsButton;
    [UnityEngine.SerializeField]
    TMPro.TMP_Text notificationsSettingsText;
    [UnityEngine.SerializeField]
    TMPro.TMP_Text musicSettingsText;
    [UnityEngine.SerializeField]
    TMPro.TMP_Text interactionSoundSettingsText;
    [UnityEngine.SerializeField]
    TMPro.TMP_Text animationsSettingsText;
    [UnityEngine.SerializeField]
    TMPro.TMP_Text personalisedAdsText;
    [UnityEngine.SerializeField]
    TMPro.TMP_Text personalisedAdsDescText;
    [UnityEngine.SerializeField]
    UnityEngine.UI.Image musicImage;
    [UnityEngine.SerializeField]
    UnityEngine.UI.Image interactionSoundImage;
    [UnityEngine.SerializeField]
    UnityEngine.UI.Image notificationImage;
    [UnityEngine.SerializeField]
    UnityEngine.UI.Image animationImage;
    [UnityEngine.SerializeField]
    [LocalizedStringAttribute]
    string musicOnText;
    [UnityEngine.SerializeField]
    [LocalizedStringAttribute]
    string musicOffText;
    [UnityEngine.SerializeField]
    [LocalizedStringAttribute]
    string interactionSoundOnText;
    [UnityEngine.SerializeField]
    [LocalizedStringAttribute]
    string interactionSoundOffText;
    [UnityEngine.SerializeField]
    [LocalizedStringAttribute]
    string notificationsOnText;
    [UnityEngine.SerializeField]
    [LocalizedStringAttribute]
    string notificationsOffText;
    [UnityEngine.SerializeField]
    [LocalizedStringAttribute]
    string animationsOnText;
    [UnityEngine.SerializeField]
    [LocalizedStringAttribute]
    string animationsOffText;
    [UnityEngine.SerializeField]
    [LocalizedStringAttribute]
    string privacyPolicyURL;
    [UnityEngine.SerializeField]
    [LocalizedStringAttribute]
    string termsAndConditionsURL;
    [UnityEngine.SerializeField]
    [LocalizedStringAttribute]
    string personalisedAdsLocaString;
    [UnityEngine.SerializeField]
    [LocalizedStringAttribute]
    string personalisedAdsDescLocaString;
    /// <summary>
    /// Typed view of the base Definition, set in Load. ChangeButtonState reads all sprites and
    /// materials from it, so it must be set before any row is painted.
    /// </summary>
    SettingsDialogDefinition definition;
    public override void Load() {
        definition = (SettingsDialogDefinition)Definition;
        // The ads label is localized here once, and UpdatePersonalisedAdsStatus writes the same
        // key again whenever it repaints the row.
        personalisedAdsText.text = Core.Localization.Localize.Text (personalisedAdsLocaString);
        personalisedAdsDescText.text = Core.Localization.Localize.Text (personalisedAdsDescLocaString);
    }
    public override void Show() {
        musicSettingsButton.onClick.AddListener (OnMusicSettingsButtonClicked);
        animationsSettingsButton.onClick.AddListener (OnAnimationsSettingsButtonClicked);
        notificationsSettingsButton.onClick.AddListener (OnNotificationsSettingsButtonClicked);
        interactionSoundSettingsButton.onClick.AddListener (OnInteractionSoundSettingsButtonClicked);
        privacyPolicyButton.onClick.AddListener (OnPrivacyPolicyButtonClicked);
        termsAndConditionsButton.onClick.AddListener (OnTermsAndConditionsButtonClicked);
        personalisedAdsButton.onClick.AddListener (OnPersonalisedAdsButtonClicked);
        // force is true so each row is repainted even if its button already shows the sprite for
        // the stored state. This also fills in the localized label, which the unforced path would
        // skip.
        ChangeMusicDisplay (SettingsService.GetSetting (GameSettings.SettingsMusic), true);
        ChangeAnimationDisplay (SettingsService.GetSetting (GameSettings.SettingsAnimations), true);
        ChangeNotificationDisplay (SettingsService.GetSetting (GameSettings.SettingsNotifactions), true);
        ChangeInteractionSoundDisplay (SettingsService.GetSetting (GameSettings.SettingsInteractionSound), true);
        UpdatePersonalisedAdsStatus();
    }
    /// <summary>
    /// Maps the setting to the on or off label and forwards the same force flag. The three
    /// Change...Display methods below follow the same pattern for their rows.
    /// </summary>
    void ChangeInteractionSoundDisplay(bool interactionSetting, bool force = false) {
        if (interactionSetting) {
            ChangeButtonState (interactionSoundSettingsButton, interactionSoundImage, interactionSoundSettingsText, null, interactionSoundOnText, true, force);
        } else {
            ChangeButtonState (interactionSoundSettingsButton, interactionSoundImage, interactionSoundSettingsText, null, interactionSoundOffText, false, force);
        }
    }
    void ChangeNotificationDisplay(bool notificationSetting, bool force = false) {
        if (notificationSetting) {
            ChangeButtonState (notificationsSettingsButton, notificationImage, notificationsSettingsText, null, notificationsOnText, true, force);
        } else {
            ChangeButtonState (notificationsSettingsButton, notificationImage, notificationsSettingsText, null, notificationsOffText, false, force);
        }
    }
    void ChangeAnimationDisplay(bool animationSetting, bool force = false) {
        if (animationSetting) {
            ChangeButtonState (animationsSettingsButton, animationImage, animationsSettingsText, null, animationsOnText, true, force);
        } else {
            ChangeButtonState (animationsSettingsButton, animationImage, animationsSettingsText, null, animationsOffText, false, force);
        }
    }
    void ChangeMusicDisplay(bool musicSetting, bool force = false) {
        if (musicSetting) {
            ChangeButtonState (musicSettingsButton, musicImage, musicSettingsText, null, musicOnText, true, force);
        } else {
            ChangeButtonState (musicSettingsButton, musicImage, musicSettingsText, null, musicOffText, false, force);
        }
    }
    /// <summary>
    /// Removes exactly the listeners Show added. Show adds them again on every call, so Show and
    /// Hide need to alternate or a click would run its handler more than once.
    /// </summary>
    public override void Hide() {
        musicSettingsButton.onClick.RemoveListener (OnMusicSettingsButtonClicked);
        animationsSettingsButton.onClick.RemoveListener (OnAnimationsSettingsButtonClicked);
        notificationsSettingsButton.onClick.RemoveListener (OnNotificationsSettingsButtonClicked);
        interactionSoundSettingsButton.onClick.RemoveListener (OnInteractionSoundSettingsButtonClicked);
        privacyPolicyButton.onClick.RemoveListener (OnPrivacyPolicyButtonClicked);
        termsAndConditionsButton.onClick.RemoveListener (OnTermsAndConditionsButtonClicked);
        personalisedAdsButton.onClick.RemoveListener (OnPersonalisedAdsButtonClicked);
    }
    public override void Unload() {
    }
    /// <summary>
    /// Paints the ads row from AdvertisementService. Active and Inactive show the button with the
    /// on or off look and the same label key, Unsupported hides the button, and any other value
    /// throws ArgumentOutOfRangeException. The repaint is unforced, so it is skipped when the
    /// button already has the matching sprite.
    /// </summary>
    void UpdatePersonalisedAdsStatus() {
        switch (AdvertisementService.PersonalisedAdsStatus) {
        case PersonalisedAdStatus.Active:
            personalisedAdsButton.gameObject.Enable (true);
            ChangeButtonState(personalisedAdsButton, null, personalisedAdsText, null, personalisedAdsLocaString, true, false);
            break;
        case PersonalisedAdStatus.Inactive:
            personalisedAdsButton.gameObject.Enable (true);
            ChangeButtonState(personalisedAdsButton, null, personalisedAdsText, null, personalisedAdsLocaString, false, false);
            break;
        case PersonalisedAdStatus.Unsupported:
            personalisedAdsButton.gameObject.Enable (false);
            break;
        default:
            throw new System.ArgumentOutOfRangeException();
        }
    }
    /// <summary>
    /// Flips Active to Inactive and back. Unsupported has no case and stays as it is, and the
    /// repaint then keeps the button hidden.
    /// </summary>
    void OnPersonalisedAdsButtonClicked() {
        switch (AdvertisementService.PersonalisedAdsStatus) {
        case PersonalisedAdStatus.Active:
            AdvertisementService.PersonalisedAdsStatus = PersonalisedAdStatus.Inactive;
            break;
        case PersonalisedAdStatus.Inactive:
            AdvertisementService.PersonalisedAdsStatus = PersonalisedAdStatus.Active;
            break;
        }
        UpdatePersonalisedAdsStatus();
    }
    /// <summary>
    /// Reads the stored value, writes its negation and repaints unforced. For example, a stored
    /// true becomes false and the row switches to notificationsOffText with the inactive sprite.
    /// The music, animation and interaction sound handlers below do the same for their settings.
    /// </summary>
    void OnNotificationsSettingsButtonClicked() {
        bool oldValue = SettingsService.GetSetting (GameSettings.SettingsNotifactions);
        SettingsService.SetSetting (GameSettings.SettingsNotifactions, !oldValue);
        ChangeNotificationDisplay(!oldValue, false);
    }
    void OnMusicSettingsButtonClicked() {
        bool oldValue = SettingsService.GetSetting (GameSettings.SettingsMusic);
        SettingsService.SetSetting (GameSettings.SettingsMusic, !oldValue);
        ChangeMusicDisplay (!oldValue, false);
    }
    void OnAnimationsSettingsButtonClicked() {
        bool oldValue = SettingsService.GetSetting (GameSettings.SettingsAnimations);
        SettingsService.SetSetting (GameSettings.SettingsAnimations, !oldValue);
        ChangeAnimationDisplay (!oldValue, false);
    }
    void OnInteractionSoundSettingsButtonClicked() {
        bool oldValue = SettingsService.GetSetting (GameSettings.SettingsInteractionSound);
        SettingsService.SetSetting (GameSettings.SettingsInteractionSound, !oldValue);
        ChangeInteractionSoundDisplay (!oldValue, false);
    }
    void OnPrivacyPolicyButtonClicked() {
        // The serialized field holds a localization key, which Localize.Url resolves before the
        // URL is opened.
        UnityEngine.Application.OpenURL(Core.Localization.Localize.Url(privacyPolicyURL));
    }
    void OnTermsAndConditionsButtonClicked() {
        UnityEngine.Application.OpenURL(Core.Localization.Localize.Url(termsAndConditionsURL));
    }
    /// <summary>
    /// Shared painter for every toggle row. By isOn it picks the active or inactive sprite set and
    /// font material from definition and sets the localized text from textId. It also sets the icon
    /// sprite when both the icon image and a sprite are given.
    /// </summary>
    void ChangeButtonState(UnityEngine.UI.Selectable button, UnityEngine.UI.Image buttonIconImage, TMPro.TMP_Text text, UnityEngine.Sprite image, string textId, bool isOn, bool forceUpdate)
    {
        // Unless forced, the whole update is skipped when the button's current sprite already
        // matches the requested state. For example, isOn true with the sprite already
        // activeButtonSprite returns at once, while isOn true with inactiveButtonSprite falls
        // through and repaints. The test looks only at the button sprite, so text and material are
        // not refreshed in the skipped case.
        if (!forceUpdate)
        {
            if (isOn && button.image.sprite == definition.activeButtonSprite ||
                !isOn && button.image.sprite == definition.inactiveButtonSprite)
            {
                return;
            }
        }
        // A fresh SpriteState is built on each call and assigned whole at the end. Only
        // pressedSprite is set, so the button's other state sprites are replaced by the struct's
        // defaults.
        UnityEngine.UI.SpriteState spriteState;
        spriteState = new UnityEngine.UI.SpriteState();
        if (isOn)
        {
            button.image.sprite = definition.activeButtonSprite;
            spriteState.pressedSprite = definition.activeButtonPressedSprite;
            text.text = Core.Localization.Localize.Text(textId);
            text.fontSharedMaterial = definition.settingOnMaterial;
            if (buttonIconImage != null && image != null)
            {
                buttonIconImage.sprite = image;
            }
        }
        else
        {
            button.image.sprite = definition.inactiveButtonSprite;
            spriteState.pressedSprite = definition.inactiveButtonPressedSprite;
            text.text = Core.Localization.Localize.Text(textId);
            text.fontSharedMaterial = definition.settingOffMaterial;
            if (buttonIconImage != null && image != null)
            {
                buttonIconImage.sprite = image;
            }
        }
        button.spriteState = spriteState;
    }
}
}
