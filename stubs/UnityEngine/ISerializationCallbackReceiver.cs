// Stand-in for Unity's ISerializationCallbackReceiver: the engine's asset loader calls OnAfterDeserialize after filling an object's fields.
namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}
