using UnityEngine;

namespace PELSALIA.AoK
{
    
    /// <summary>
    /// Properties of a <see cref="TutorialFinishDialog"/>
    /// </summary>
    public class TutorialFinishProperties : IUIProperties
    {
        /// <summary>
        /// The text is paged by the dialog's text widget.
        /// </summary>
        public string SpeechBubbleText;
        public string HeaderText;
    }
}
