/*
 * Loaded bundle handle: typed asset loads returned as promises, unloading, reference counting and
 * request removal; T must be a UnityEngine Object.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
	public interface ILoadedAssetBundle
	{
		IPromise<T> Get<T>(string assetName) where T : Object;
		void UnloadAll();
		int ReferenceCount { get; }
		void IncreaseRefCountFromDependency();
		void RemoveAllRequests();
	}
}
