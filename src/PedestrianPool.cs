/*
 * Concrete pool of PedestrianComponent and a serializable map from PedestrianType to such pools.
 */
namespace PELSALIA.AoK
{
    public class PedestrianPool : AAsyncGenericPool<PedestrianComponent>
    {

    }

    [System.Serializable]
    public class PedestrianPoolDictionary : ASerializableDictionary<PedestrianType, PedestrianPool>
    {

    }
}
