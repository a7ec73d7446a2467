/*
 * Runs the form for founding a new co-op or editing the player's existing one; Show chooses the
 * mode by whether the player already has a co-op. Show loads the co-op settings and the feature
 * restriction level, fills the fields from the current co-op or with defaults, starts loading the
 * flag sprite for the language and attaches listeners, and Hide detaches them and clears the
 * settings. Input is filtered character by character with balancing regexes and checked again when
 * editing ends, and SetError shows a message and blocks the save and found buttons. Founding first
 * passes a resource-cost check; both paths then send a server action whose status code maps to an
 * error text or, on success, opens the co-op menu.
 */
using System;
using System.Text.RegularExpressions;
using PELSALIA.AoK.Generated;
using Core.Localization;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    public sealed class EditCoopContent : ADialogContent
    {
        [Header("Name")] 
        [SerializeField] private TMP_Text fixedCoopNameTextfield;
        [SerializeField] private TMP_Text coopNameLabel;
        [SerializeField] private TMP_InputField coopNameInput;

        [Header("Description")]
        [SerializeField] private TMP_InputField coopDescInput;

        [Header("Error")] 
        [SerializeField] private TMP_Text errorMessageTextfield;

        [Header("Join Policy")] 
        [SerializeField] private Button joinPolicyLeftButton;
        [SerializeField] private TMP_Text joinPolicyTextfield;
        [SerializeField] private Button joinPolicyRightButton;

        [Header("Min Level")] 
        [SerializeField] private Button minLevelLeftButton;
        [SerializeField] private TMP_Text minLevelTextfield;
        [SerializeField] private Button minLevelRightButton;

        [Header("Language")] 
        [SerializeField] private Button languageButton;
        [SerializeField] private Image languageIcon;

        [Header("Save/Found")] 
        [SerializeField] private Button foundButton;
        [SerializeField] private TMP_Text foundCostsTextfield;
        [SerializeField] private Button saveButton;

        [Header("Input Settings")] 
        [SerializeField, LocalizedString] private string invalidCharactersTextID;
        [SerializeField, LocalizedString] private string invalidCharactersDescTextID;
        [SerializeField, LocalizedString] private string atLeastOneLetterTextID;
        [SerializeField, LocalizedString] private string nameAlreadyExistsTextID;
        [SerializeField, LocalizedString] private string badWordNameTextID;
        [SerializeField, LocalizedString] private string badWordDescriptionTextID;

        /// <summary>
        /// True when the player already has a co-op, meaning the name is fixed and only the other
        /// settings can be saved.
        /// </summary>
        private bool isInEditMode;
        /// <summary>
        /// Minimum level from the feature restriction; new co-ops start at it and
        /// OnMinLevelDecrease stops there.
        /// </summary>
        private int restrictionLevel;

        private string selectedLanguageCode;
        /// <summary>
        /// Sprite name last requested; OnFlagLoaded accepts only a sprite with this name, so an
        /// earlier request that finishes late, or any load finishing after Hide clears this, is
        /// ignored.
        /// </summary>
        private string currentFlagImage;
        private int selectedMinLevel;
        private CoopJoinPolicyType selectedJoinPolicy;

        /// <summary>
        /// Balancing entry 1, loaded in Show and cleared in Hide; OnSelectLanguage,
        /// OnLanguageSelected and OnFoundClicked read it.
        /// </summary>
        private coopSettingType coopSettings;

        public override void Load()
        {
            coopDescInput.characterLimit = BalancingDataService.Constants.coopDescCharAmount;
        }

        public override void Show()
        {
            coopSettings = BalancingDataService.GetBalancingData<coopSettingType>(1);
            restrictionLevel = FeatureRestrictionService.GetRestrictionLevel(RestrictedFeature.Cooperative);

            isInEditMode = CoopService.PlayerHasCoop();
            // In edit mode the name is shown as fixed text and the input is hidden. If MyCoop is
            // null, the selected policy, level and language keep their previous values.
            if (isInEditMode) //Edit
            {
                CoopData coop = CoopService.MyCoop;
                Debug.Log(coop == null ? "null" : coop.Name);
                foundButton.gameObject.SetActive(false);
                saveButton.gameObject.SetActive(true);
                saveButton.interactable = true;
                fixedCoopNameTextfield.enabled = true;
                fixedCoopNameTextfield.text = coop?.Name;
                coopNameInput.gameObject.SetActive(false);
                coopNameLabel.enabled = false;
                coopDescInput.text = coop?.Description;
                errorMessageTextfield.text = string.Empty;

                if (coop != null)
                {
                    selectedJoinPolicy = coop.JoinPolicy;
                    selectedMinLevel = coop.RequiredLevel;
                    selectedLanguageCode = coop.LanguageCode;
                }
            }
            else //Found
            {
                foundButton.gameObject.SetActive(true);
                foundCostsTextfield.text = Localize.Number(coopSettings.cost.amount, 0);
                foundButton.interactable = true;
                saveButton.gameObject.SetActive(false);
                fixedCoopNameTextfield.enabled = false;

                coopNameInput.text = string.Empty;
                coopNameInput.gameObject.SetActive(true);
                coopNameLabel.enabled = true;

                coopDescInput.text = string.Empty;
                errorMessageTextfield.text = string.Empty;

                // Defaults for a new co-op: joinable, the lowest allowed level, and a language
                // that CoopHelper picks from the configured list.
                selectedJoinPolicy = CoopJoinPolicyType.Joinable;
                selectedMinLevel = restrictionLevel;
                selectedLanguageCode = CoopHelper.GetDefaultLanguageCode(coopSettings.coopLanguage);
            }

            // The icon stays hidden until the sprite arrives; for example, the code "en" requests
            // "enFlagIcn".
            languageIcon.enabled = false;
            currentFlagImage = selectedLanguageCode + "FlagIcn";
            AssetBundleService.Get<Sprite>(currentFlagImage)
                              .Then(OnFlagLoaded, OnFlagLoadFailed);

            joinPolicyTextfield.text = CoopHelper.GetJoinPolicyString(selectedJoinPolicy);
            minLevelTextfield.text = Localize.Number(selectedMinLevel, 0);
            AddListener();
        }

        public override void Hide()
        {
            RemoveListener();
            currentFlagImage = null;
            coopSettings = null;
        }

        public override void Unload()
        {
        }

        private void OnFlagLoaded(Sprite flagAsset)
        {
            if (!string.IsNullOrEmpty(currentFlagImage) && currentFlagImage == flagAsset.name)
            {
                languageIcon.sprite = flagAsset;
                languageIcon.enabled = true;
            }
        }

        private void OnFlagLoadFailed(Exception exception)
        {
            languageIcon.enabled = false;
        }

        private void AddListener()
        {
            coopNameInput.onEndEdit.AddListener(OnNameEditEnd);
            coopDescInput.onEndEdit.AddListener(OnDescriptionEditEnd);

            coopNameInput.onValidateInput += OnValidateName;
            coopDescInput.onValidateInput += OnValidateDesc;

            joinPolicyLeftButton.onClick.AddListener(OnPolicyDecrease);
            joinPolicyRightButton.onClick.AddListener(OnPolicyIncrease);

            minLevelLeftButton.onClick.AddListener(OnMinLevelDecrease);
            minLevelRightButton.onClick.AddListener(OnMinLevelIncrease);

            languageButton.onClick.AddListener(OnSelectLanguage);

            foundButton.onClick.AddListener(OnFoundClicked);
            saveButton.onClick.AddListener(OnSaveClicked);
        }

        private void RemoveListener()
        {
            coopNameInput.onEndEdit.RemoveListener(OnNameEditEnd);
            coopDescInput.onEndEdit.RemoveListener(OnDescriptionEditEnd);

            coopNameInput.onValidateInput -= OnValidateName;
            coopDescInput.onValidateInput -= OnValidateDesc;

            joinPolicyLeftButton.onClick.RemoveListener(OnPolicyDecrease);
            joinPolicyRightButton.onClick.RemoveListener(OnPolicyIncrease);

            minLevelLeftButton.onClick.RemoveListener(OnMinLevelDecrease);
            minLevelRightButton.onClick.RemoveListener(OnMinLevelIncrease);

            languageButton.onClick.RemoveListener(OnSelectLanguage);

            foundButton.onClick.RemoveListener(OnFoundClicked);
            saveButton.onClick.RemoveListener(OnSaveClicked);
        }

        /// <summary>
        /// Cycles forward through the join policies and relies on the enum values being 0 to
        /// count−1; with three values, 2 wraps to 0.
        /// </summary>
        private void OnPolicyIncrease()
        {
            int count = Enum.GetValues(typeof(CoopJoinPolicyType)).Length;
            int newIndex = (int) selectedJoinPolicy + 1;
            if (newIndex >= count)
            {
                newIndex = 0;
            }

            selectedJoinPolicy = (CoopJoinPolicyType) newIndex;
            joinPolicyTextfield.text = CoopHelper.GetJoinPolicyString(selectedJoinPolicy);
        }

        /// <summary>
        /// Cycles backward; going down from 0 wraps to count−1, for example 2 with three values.
        /// </summary>
        private void OnPolicyDecrease()
        {
            int newIndex = (int) selectedJoinPolicy - 1;
            if (newIndex < 0)
            {
                newIndex = Enum.GetValues(typeof(CoopJoinPolicyType)).Length - 1;
            }

            selectedJoinPolicy = (CoopJoinPolicyType) newIndex;
            joinPolicyTextfield.text = CoopHelper.GetJoinPolicyString(selectedJoinPolicy);
        }

        private void OnMinLevelIncrease()
        {
            // The upper bound of 500 is fixed here, not taken from balancing data.
            int maxLveel = 500;
            if (selectedMinLevel < maxLveel)
            {
                selectedMinLevel++;

                minLevelTextfield.text = Localize.Number(selectedMinLevel, 0);
            }
        }

        private void OnMinLevelDecrease()
        {
            // The lower bound is the restriction level, so the minimum can never drop below what
            // the feature allows.
            if (selectedMinLevel > restrictionLevel)
            {
                selectedMinLevel--;

                minLevelTextfield.text = Localize.Number(selectedMinLevel, 0);
            }
        }

        /// <summary>
        /// Builds parallel label and icon arrays in the order of coopLanguage, lower-casing codes
        /// to match selectedLanguageCode. preSelectedIndex stays −1 when the current code is not in
        /// the list.
        /// </summary>
        private void OnSelectLanguage()
        {
            string[] languages = new string[coopSettings.coopLanguage.Length];
            string[] languageIcons = new string[coopSettings.coopLanguage.Length];
            int preSelectedIndex = -1;
            for (int index = 0; index < coopSettings.coopLanguage.Length; index++)
            {
                string languageCode = coopSettings.coopLanguage[index].languageCode.ToLower();
                languages[index] = Localize.Text("coopLanguage_" + languageCode);
                languageIcons[index] = languageCode + "FlagIcn";
                if (languageCode == selectedLanguageCode)
                {
                    preSelectedIndex = index;
                }
            }

            SelectionDialogProperties properties = new SelectionDialogProperties
                                                   {
                                                       SuccessCallback = OnLanguageSelected,
                                                       ItemIconNames = languageIcons,
                                                       ItemTexts = languages,
                                                       TitleText = Localize.Text("selectLanguage"),
                                                       preSelectedIndex = preSelectedIndex
                                                   };

            UIService.OpenDialog(new OpenDialogVO(new ScreenIdentifier("SelectionDialog", "Coop-Languages"),
                properties,
                DialogPriority.Foreground));
        }

        /// <summary>
        /// The index refers to the same coopLanguage order used to build the dialog arrays.
        /// </summary>
        private void OnLanguageSelected(int languageIndex)
        {
            selectedLanguageCode = coopSettings.coopLanguage[languageIndex].languageCode.ToLower();
            languageIcon.enabled = false;

            currentFlagImage = selectedLanguageCode + "FlagIcn";
            AssetBundleService.Get<Sprite>(currentFlagImage)
                              .Then(OnFlagLoaded, OnFlagLoadFailed);
        }

        /// <summary>
        /// Tests each typed character on its own against the single-character name regex; returning
        /// '\0' makes the input field drop that character.
        /// </summary>
        private static char OnValidateName(string text, int charIndex, char addedChar)
        {
            return Regex.IsMatch(addedChar.ToString(), BalancingDataService.Constants.regExCoopNameSingleSign)
                       ? addedChar
                       : '\0';
        }

        private static char OnValidateDesc(string text, int charIndex, char addedChar)
        {
            return Regex.IsMatch(addedChar.ToString(), BalancingDataService.Constants.regExCoopDescription)
                       ? addedChar
                       : '\0';
        }

        /// <summary>
        /// Empty input gives the "at least one letter" error, then the whole name is checked
        /// against the full-name regex, and a pass clears the error.
        /// </summary>
        private void OnNameEditEnd(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                SetError(atLeastOneLetterTextID);
                return;
            }

            if (!Regex.IsMatch(coopNameInput.text, BalancingDataService.Constants.regExCoopNameFull))
            {
                SetError(invalidCharactersTextID);
                return;
            }

            SetError(null);
        }

        private void OnDescriptionEditEnd(string input)
        {
            // Trims the field in place before validating, so the stored text is the trimmed one.
            coopDescInput.text = coopDescInput.text.Trim();
            if (!Regex.IsMatch(coopDescInput.text, BalancingDataService.Constants.regExCoopDescription))
            {
                SetError(invalidCharactersDescTextID);
                return;
            }

            SetError(null);
        }

        /// <summary>
        /// Carries the co-op's existing internal notice through unchanged, or an empty string when
        /// there is no co-op.
        /// </summary>
        private void OnSaveClicked()
        {
            EditCoopServerAction.Send(coopDescInput.text,
                selectedJoinPolicy,
                selectedLanguageCode,
                selectedMinLevel,
                CoopService.MyCoop?.InternalNotice ?? string.Empty,
                OnSendSuccessful,
                OnSendError);
        }

        /// <summary>
        /// Rejects an empty name first; the server action is sent only if the resource check for
        /// the founding cost calls its success callback.
        /// </summary>
        private void OnFoundClicked()
        {
            if (string.IsNullOrEmpty(coopNameInput.text))
            {
                SetError(atLeastOneLetterTextID);
                return;
            }

            SetError(null);
            ResourceCheckerService.CheckResourceRequirements(new ResourceRequirementsParameters(coopSettings.cost,
                                                                 PlayerInventoryService.InventoryProvider)
                                                             .WithSuccessCallback(OnFoundConfirmed));
        }

        private void OnFoundConfirmed()
        {
            CreateCoopServerAction.Send(coopNameInput.text,
                coopDescInput.text,
                selectedJoinPolicy,
                selectedLanguageCode,
                selectedMinLevel,
                OnSendSuccessful,
                OnSendError);
        }

        /// <summary>
        /// Maps a server status to a form error. BadWord names the description in edit mode and the
        /// name when founding, because edit mode has no editable name. Any status not listed clears
        /// the error and re-enables the buttons.
        /// </summary>
        private void OnSendError(StatusCode statusCode)
        {
            switch (statusCode)
            {
                case StatusCode.NameInvalid:
                    SetError(invalidCharactersTextID);
                    break;
                case StatusCode.InvalidDescription:
                    SetError(invalidCharactersDescTextID);
                    break;
                case StatusCode.NameInUse:
                    SetError(nameAlreadyExistsTextID);
                    break;
                case StatusCode.BadWord:
                    SetError(CoopService.PlayerHasCoop() ? badWordDescriptionTextID : badWordNameTextID);
                    break;
                case StatusCode.BadWordInSecondField:
                    SetError(badWordDescriptionTextID);
                    break;
                case StatusCode.InvalidAmount:
                    SetError(atLeastOneLetterTextID);
                    break;
                default:
                    SetError(null);
                    break;
            }
        }

        private static void OnSendSuccessful()
        {
            CoopMenuDialogProperties properties = new CoopMenuDialogProperties();
            UIService.OpenDialog(new OpenDialogVO(
                ScreenIdentifierType.CoopMenuDialogIdentifier, properties));
        }

        /// <summary>
        /// A non-empty id shows the localized text and makes both save and found non-interactable.
        /// Null or empty clears the text and makes both interactable again, whichever of the two is
        /// currently visible.
        /// </summary>
        private void SetError(string errorCode)
        {
            if (!string.IsNullOrEmpty(errorCode))
            {
                errorMessageTextfield.text = Localize.Text(errorCode);
                errorMessageTextfield.enabled = true;
                saveButton.interactable = false;
                foundButton.interactable = false;
            }
            else
            {
                errorMessageTextfield.text = string.Empty;
                errorMessageTextfield.enabled = true;
                saveButton.interactable = true;
                foundButton.interactable = true;
            }
        }
    }
}
