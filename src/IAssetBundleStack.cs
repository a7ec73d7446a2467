/*
 * Asset bundle contracts: a loader that initializes, loads bundles by name as promises, unloads
 * them and drops requests, and a promise side that takes a resolved asset or an exception and
 * reports its state.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
	public interface IAssetBundleLoader
	{
		IPromise Initialize();
		IPromise<ILoadedAssetBundle> Load(string bundleName, string startBundle = null);
		void Unload(string bundleName);
		void RemoveAllRequests();
	}
	
	public interface IAssetBundlePromise
	{
		void ResolveNonTyped(Object asset);
		void Reject(System.Exception exception);
		Statuses State { get; }
	}
}
