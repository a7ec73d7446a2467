/*
 * Hides and shows UI through the CanvasGroup's alpha, interactable and blocksRaycasts, so the
 * GameObject stays active while hidden. IsVisible starts as true, and repeated calls with the
 * current state do nothing.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
	[RequireComponent(typeof(CanvasGroup))]
	public class AUIHideable : MonoBehaviour
	{
		[SerializeField] protected bool blocksRaycasts = true;
		public bool IsVisible { get; private set; } = true;
		CanvasGroup cachedCanvasGroup;
		/// <summary>
		/// The component is looked up once and then cached. RequireComponent makes sure a
		/// CanvasGroup is present.
		/// </summary>
		private CanvasGroup CanvasGroup
		{
			get
			{
				if (cachedCanvasGroup == null)
				{
					cachedCanvasGroup = GetComponent<CanvasGroup>();
				}
				return cachedCanvasGroup;
			}
		}

		public virtual void SetViewVisibility(bool state)
		{
			// Early exit on already actual visibility
			if (state == IsVisible) return;
			if(state)
			{
                CanvasGroup.alpha = 1f;
                // When shown, both interactivity and raycast blocking follow blocksRaycasts, so a
                // non-blocking view is also not interactable.
                CanvasGroup.interactable = blocksRaycasts;
                CanvasGroup.blocksRaycasts = blocksRaycasts;
            } else {
                CanvasGroup.alpha = 0f;
                CanvasGroup.interactable = false;
                CanvasGroup.blocksRaycasts = false;
            }
            IsVisible = state;
		}
	}
}
