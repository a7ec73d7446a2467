/*
 * A resource amount with its type and a premium type string.
 */
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

namespace PELSALIA.AoK
{
	public interface IResourceVO
	{
		long Amount { get; }
		ResourcesType ResourceType { get; }
		string PremiumType { get; }
	}
}
