/*
 * Adapts a typed Promise<T> to the non-generic IAssetBundlePromise. ResolveNonTyped casts the
 * object to T, and Reject and State forward to the base promise.
 */
namespace PELSALIA.AoK
{
  public sealed class AssetBundlePromise<T> : Promise<T>, IAssetBundlePromise where T : UnityEngine.Object
  {
    public void ResolveNonTyped(UnityEngine.Object asset)
    {
      Resolve((T)asset);
    }
    
    void IAssetBundlePromise.Reject(System.Exception exception)
    {
      Reject(exception);
    }

    Statuses IAssetBundlePromise.State => State;
  }
}
