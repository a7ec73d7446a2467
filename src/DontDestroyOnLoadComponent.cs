/*
 * Keeps its GameObject alive across scene loads by marking it in Awake; only one such component
 * per object.
 */
using UnityEngine;


namespace PELSALIA.AoK
{
  [DisallowMultipleComponent]
  [AddComponentMenu("Utils/DontDestroyOnLoadComponent")]
  public class DontDestroyOnLoadComponent : MonoBehaviour
  {
    private void Awake()
    {
      DontDestroyOnLoad(gameObject);
    }
  }
}
