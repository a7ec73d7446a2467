/*
 * Asset holding the normal and completed background sprites that the contracts improvement cells
 * are given.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
	[CreateAssetMenu(fileName = "ContractsImprovementDefinition" , menuName = "UI Definitions/ContractsImprovementDefinition")]
	public class ContractsImprovementDefinition : ScriptableObject
	{
		#region Public Fields
		
		[SerializeField] public Sprite ImprovementNormalBackground;
		[SerializeField] public Sprite ImprovementCompletedBackground;
	
		#endregion
	}
}
