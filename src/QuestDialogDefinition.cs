/*
 * ScriptableObject asset, created from the UI Definitions menu, holding the quest dialog's
 * animator controller.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
	[CreateAssetMenu(menuName = "UI Definitions/Quest Dialog")]
	public class QuestDialogDefinition : ScriptableObject
	{
		[SerializeField] private RuntimeAnimatorController animatorController;

		public RuntimeAnimatorController AnimatorController
		{
			get { return animatorController; }
		}
	}
}
