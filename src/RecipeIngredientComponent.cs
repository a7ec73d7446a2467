/*
 * Exposes the serialized attribute widget of an ingredient prefab instance.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
	public class RecipeIngredientComponent : MonoBehaviour
	{
		[SerializeField] private AttributeWidget attributeWidget;
		public AttributeWidget AttributeWidget => attributeWidget;
	}
}
