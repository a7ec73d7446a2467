/*
 * Serializable field type that stores a ScriptableObject's name and loads the object through
 * AssetBundleService on the first Get. The result is kept in m_scriptableObject, so later Gets
 * call back at once. An empty name calls back with null. A type mismatch logs a warning and does
 * not call back.
 */
using System;
using UnityEngine;

namespace PELSALIA.AoK
{
    [Serializable]
    public class ScriptableObjectReference
    {
        [SerializeField]
        [ScriptableObjectReference]
        private string scriptableObjectNameReference;

        private ScriptableObject m_scriptableObject;
        
        
        public void Get<T>(Action<T> onLoaded) where T : ScriptableObject
        {
            if (m_scriptableObject != null)
            {
                // Already loaded, so the callback runs synchronously.
                DispatchResultTypeCasted(onLoaded);
            }
            else if (!string.IsNullOrEmpty(scriptableObjectNameReference))
            {
                SetAssetFromReferenceAsync(
                    () =>
                    {
                        DispatchResultTypeCasted(onLoaded);
                    });
            }
            else
            {
                // With no name set, the callback receives null immediately, without a load.
                onLoaded.Invoke(null);
            }
        }

        private void DispatchResultTypeCasted<T>(Action<T> onLoaded) where T : ScriptableObject
        {
            // When the cast to T fails, only a warning is logged and onLoaded is never invoked.
            if (m_scriptableObject as T != null)
            {
                onLoaded.Invoke(m_scriptableObject as T);
            }
            else
            {
                GGLog.LogWarning("The scriptable object you requested from the Reference is null after type cast. " +
                                          "Maybe you requesting the wrong type or assigned the wrong scriptable object!", LogMessageType.Assets);
            }
        }
        
        /// <summary>
        /// Then is given no rejection handler, so a failed load leaves m_scriptableObject null and
        /// invokes no callback.
        /// </summary>
        private void SetAssetFromReferenceAsync(Action loadSuccessCallback = null, Action loadFailedCallback = null)
        {
            AssetBundleService.Get<ScriptableObject>(scriptableObjectNameReference).Then(
                (asset) =>
                {
                    m_scriptableObject = asset;
                    loadSuccessCallback.Dispatch();
                }
            );
        }
    }
}
