/*
 * Serializable settings for the teaser dialog: localized title, body and unlock text, plus asset
 * names for the characters, center image, decorations and text box background. The decoration and
 * background slots have default asset names, so a new instance already names those assets. Texts
 * and characters can be changed through setters; the other slots are read-only and come from
 * serialized data or the copy constructor.
 */
using System;
using Core.Localization;
using UnityEngine;

namespace PELSALIA.AoK
{
    [Serializable]
    public class GenericTeaserDialogProperties : IUIProperties
    {
        [SerializeField]
        [LocalizedString]
        private string titleText;

        [SerializeField]
        [LocalizedString]
        private string bodyText;

        [SerializeField]
        [LocalizedString]
        private string unlockText;

        [SerializeField]
        [AssetName]
        private string leftCharacter;

        [SerializeField]
        [AssetName]
        private string rightCharacter;

        [SerializeField]
        [AssetName]
        private string topCenterImage;

        /// <summary>
        /// Used unless serialized data or the copy constructor overrides it; the right side has the
        /// same default.
        /// </summary>
        [SerializeField]
        [AssetName]
        private string leftDecorationSprite = "Decoration_Fairytale";

        [SerializeField]
        [AssetName]
        private string rightDecorationSprite = "Decoration_Fairytale";

        [SerializeField] [AssetName] private string bottomLeftDecoImage = "GrassDecoGfx";
        [SerializeField] [AssetName] private string bottomRightDecoImage = "GrassDecoGfx";
        [SerializeField] [AssetName] private string bottomMiddleDecoImage = "SquirrelDecoGfx";



        [SerializeField]
        [AssetName]
        private string textBoxBackgroundImage = "DialogContainerAdventueGfxGreen";

        public string TitleText
        {
            get => titleText;
            set => titleText = value;
        }

        public string BodyText
        {
            get => bodyText;
            set => bodyText = value;
        }
        
        public string LeftCharacter
        {
            get => leftCharacter;
            set => leftCharacter = value;
        }

        public string RightCharacter
        {
            get => rightCharacter;
            set => rightCharacter = value;
        }

        public string TopCenterImage => topCenterImage;
        

        public string LeftDecorationSprite => leftDecorationSprite;

        public string RightDecorationSprite => rightDecorationSprite;

        public string UnlockText
        {
            get => unlockText;
            set => unlockText = value;
        }
        public string BottomLeftDecoImage => bottomLeftDecoImage;
        public string BottomRightDecoImage => bottomRightDecoImage;
        public string BottomMiddleDecoImage => bottomMiddleDecoImage;

        public string TextBoxBackgroundImage => textBoxBackgroundImage;
        

        /// <summary>
        /// Keeps every field at its initializer, so the decorations and background use their
        /// defaults and all other slots are null.
        /// </summary>
        public GenericTeaserDialogProperties()
        {
        }

        /// <summary>
        /// Copies all twelve fields from setup, including the read-only image slots, so the copy's
        /// texts or characters can then be changed without touching the source. setup must not be
        /// null.
        /// </summary>
        public GenericTeaserDialogProperties(GenericTeaserDialogProperties setup)
        {
            titleText = setup.titleText;
            bodyText = setup.bodyText;
            unlockText = setup.unlockText;
            leftCharacter = setup.LeftCharacter;
            rightCharacter = setup.RightCharacter;
            topCenterImage = setup.topCenterImage;
            leftDecorationSprite = setup.leftDecorationSprite;
            rightDecorationSprite = setup.rightDecorationSprite;
            bottomLeftDecoImage = setup.bottomLeftDecoImage;
            bottomRightDecoImage = setup.bottomRightDecoImage;
            bottomMiddleDecoImage = setup.bottomMiddleDecoImage;
            textBoxBackgroundImage = setup.textBoxBackgroundImage;
        }
    }
}
