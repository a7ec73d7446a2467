using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// The additional data that a <see cref="TutorialFinishDialog"/> needs which is not provided
    /// in <see cref="TutorialFinishProperties"/> since it is the same for all dialogs
    /// </summary>
    [CreateAssetMenu(menuName = "UI Definitions/Tutorial Finish Dialog")]
    public class TutorialFinishDialogDefinition : ScriptableObject
    {
        /// <summary>
        /// One sprite for every finish dialog.
        /// </summary>
        public Sprite characterSprite;
    }
}
