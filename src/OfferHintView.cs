/*
 * Shows a hint text that is localized once in Awake from a serialized key.
 * OnAnimationFinishedTrigger deactivates the whole object, and the object must also carry an
 * Animator.
 */
using Core.Localization;
using TMPro;
using UnityEngine;

namespace PELSALIA.AoK
{
    [RequireComponent(typeof(Animator))]
    public class OfferHintView : MonoBehaviour
    {
        [SerializeField, LocalizedString]
        private string textForNewOffer;

        [SerializeField]
        private TMP_Text textFieldForNewOffer;

        private void Awake()
        {
            var localizedText = Localize.Text(textForNewOffer);
            textFieldForNewOffer.text = localizedText;
        }

        public void OnAnimationFinishedTrigger()
        {
            gameObject.SetActive(false);
        }
    }
}
