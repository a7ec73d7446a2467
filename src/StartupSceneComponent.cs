/*
 * Starts loading the Init scene asynchronously as soon as this object wakes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PELSALIA.AoK
{
	public class StartupSceneComponent : MonoBehaviour
	{
		public void Awake()
		{
			SceneManager.LoadSceneAsync(SceneType.Init.ToString());
		}
	}
}
