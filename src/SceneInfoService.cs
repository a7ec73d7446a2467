/*
 * A type-keyed registry of scene MonoBehaviours. SceneInfoModel keeps either one instance per type
 * or a list per type. SceneInfoService wraps it and raises ComponentRegistered on each
 * registration. Get returns the default value when nothing is stored; lists are read with Get of
 * List<T>.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PELSALIA.AoK
{
 
public static class SceneInfoModel
{
    /// <summary>
    /// Keys are typeof(T) for single entries and typeof(List&lt;T&gt;) for lists, so both kinds can
    /// coexist for the same T.
    /// </summary>
    private static readonly Dictionary<Type, object> sceneObjects = new Dictionary<Type, object>();

    /// <summary>
    /// The first registration wins and later ones are ignored. The key is the compile-time T, not
    /// the runtime type.
    /// </summary>
    public static void Add<T>(T instance) where T : MonoBehaviour
    {
        if (sceneObjects.ContainsKey(typeof(T)))
        {
            GGLog.LogWarning("Scene object of type " + typeof(T) + " already registered. If you want to store more than one, create a list", LogMessageType.GamePlay);
            return;
        }
        sceneObjects.Add(typeof(T), instance);
    }

    public static void AddToList<T>(T instance) where T : MonoBehaviour
    {
        if (!sceneObjects.TryGetValue(typeof(List<T>), out object value))
        {
            value = new List<T>();
            sceneObjects.Add(typeof(List<T>), value);
        }

        List<T> list = (List<T>)value;
        list.Add(instance);
    }

    public static void Remvoe<T>() where T : MonoBehaviour
    {
        if (sceneObjects.ContainsKey(typeof(T)))
        {
            sceneObjects.Remove(typeof(T));
        }
    }

    /// <summary>
    /// The list key is removed once the list is empty, so Get of the list then returns null.
    /// </summary>
    public static void RemoveFromList<T>(T instance) where T : MonoBehaviour
    {
        if (sceneObjects.TryGetValue(typeof(List<T>), out object value))
        {
            List<T> list = (List<T>)value;
            list.Remove(instance);

            if(list.Count == 0)
            {
                sceneObjects.Remove(typeof(List<T>));
            }
        }
    }

    public static T Get<T>()
    {
        if (sceneObjects.TryGetValue(typeof(T), out object value))
        {
            return (T)value;
        }

        return default;
    }
}

public static class SceneInfoService
{
    public static event Action<Type> ComponentRegistered;

    public static void Register<T>(T instance) where T : MonoBehaviour
    {
        SceneInfoModel.Add(instance);
        // The event carries the runtime type, which can differ from the T used as the key.
        ComponentRegistered.Dispatch(instance.GetType());
    }

    public static void RegisterToList<T>(T instance) where T : MonoBehaviour
    {
        SceneInfoModel.AddToList(instance);
        ComponentRegistered.Dispatch(instance.GetType());
    }

    public static void RemoveFromList<T>(T instance) where T : MonoBehaviour
    {
        SceneInfoModel.RemoveFromList(instance);
    }

    public static void Remove<T>() where T : MonoBehaviour
    {
        SceneInfoModel.Remvoe<T>();
    }

    public static T Get<T>()
    {
        return SceneInfoModel.Get<T>();
    }
}

}
