/*
 * Hosts the settings dialog frame. It wires the social-link buttons while shown, picks the opening
 * tab from its Properties, and calls SettingsService.SaveCurrentSettings when the close button is
 * used. Each URL field holds a key that Localize.Url turns into an address at click time.
 */
using UnityEngine;
using UnityEngine.UI;
using Core.Localization;

namespace PELSALIA.AoK
{
    public class SettingsDialog : ADialogView<SettingsDialog.Properties>
    {
        [SerializeField] private Button facebookButton;
        [SerializeField] private Button youtubeButton;
        [SerializeField] private Button twitterButton;
        [SerializeField] private Button instagramButton;

        [SerializeField, LocalizedString] private string facebookURL;
        [SerializeField, LocalizedString] private string instagramURL;
        [SerializeField, LocalizedString] private string twitterURL;
        [SerializeField, LocalizedString] private string youtubeURL;

        #region overwritten methods and properties region

        /// <summary>
        /// Listeners added here are removed in DialogHide, so repeated shows do not stack handlers.
        /// </summary>
        protected override void DialogShow()
        {
            facebookButton.onClick.AddListener(OnFacebookButtonClicked);
            youtubeButton.onClick.AddListener(OnYoutubeButtonClicked);
            twitterButton.onClick.AddListener(OnTwitterButtonClicked);
            instagramButton.onClick.AddListener(OnInstagramButtonClicked);
        }

        protected override void DialogHide()
        {
            facebookButton.onClick.RemoveListener(OnFacebookButtonClicked);
            youtubeButton.onClick.RemoveListener(OnYoutubeButtonClicked);
            twitterButton.onClick.RemoveListener(OnTwitterButtonClicked);
            instagramButton.onClick.RemoveListener(OnInstagramButtonClicked);
        }

        /// <summary>
        /// SaveCurrentSettings runs before the base close logic; in the shown code, no other way of
        /// closing calls it.
        /// </summary>
        protected override void OnCloseButtonClicked()
        {
            SettingsService.SaveCurrentSettings();
            base.OnCloseButtonClicked();
        }

        #endregion

        #region private methods region

        /// <summary>
        /// Each handler resolves its key at click time, so the current locale decides the address.
        /// </summary>
        private void OnFacebookButtonClicked()
        {
            Application.OpenURL(Localize.Url(facebookURL));
        }

        private void OnYoutubeButtonClicked()
        {
            Application.OpenURL(Localize.Url(youtubeURL));
        }

        private void OnTwitterButtonClicked()
        {
            Application.OpenURL(Localize.Url(twitterURL));
        }

        private void OnInstagramButtonClicked()
        {
            Application.OpenURL(Localize.Url(instagramURL));
        }

        /// <summary>
        /// OpenBlog wins when both flags are set, and tab 0 opens when neither is set. The same
        /// index goes to frame.Tabs.SwitchToTab and to OnTabSelected.
        /// </summary>
        protected override void PropertiesUpdated(Properties newProperties)
        {
            if (newProperties.OpenBlog)
            {
                frame.Tabs.SwitchToTab((int)SettingsDialogTabsIndexes.BlogContent);
                OnTabSelected((int)SettingsDialogTabsIndexes.BlogContent);
            }
            else if (newProperties.OpenPlayerSettings)
            {
                frame.Tabs.SwitchToTab((int)SettingsDialogTabsIndexes.AccountContent);
                OnTabSelected((int)SettingsDialogTabsIndexes.AccountContent);
            }
            else
            {
                frame.Tabs.SwitchToTab(0);
                OnTabSelected(0);
            }
        }
        #endregion

        #region public type defenition region

        /// <summary>
        /// Opening options read by PropertiesUpdated; both default to false, which selects tab 0.
        /// </summary>
        public class Properties : IUIProperties
        {
            public bool OpenBlog;
            public bool OpenPlayerSettings;
        }

        #endregion
    }
}
