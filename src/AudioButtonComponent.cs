using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Plays one interaction sound per click of the Button on the same object.
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Button))]
    public class AudioButtonComponent : MonoBehaviour
    {
        private Button button;

        [SerializeField]
        private InteractionSoundType soundType = InteractionSoundType.TapInteractableItem;

        /// <summary>
        /// Button is fetched in Awake so it is set before OnEnable adds the listener.
        /// </summary>
        protected void Awake()
        {
            button = GetComponent<Button>();
        }

        /// <summary> Executes On Button Activation by assigning the callback to method button pressed </summary>
        protected void OnEnable() => button.onClick.AddListener(OnButtonClick);

        /// <summary> Executes On Button Dispawn by removing the callback to method button pressed </summary>
        protected void OnDisable() => button.onClick.RemoveListener(OnButtonClick);

        /// <summary> Call back method that plays the audio </summary>
        private void OnButtonClick() => AudioService.PlayInteractionSound(soundType);
    }
}
