/*
 * Static shared state for scene loading: completion promises, the current and next scene, and the
 * initialization step.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
  public static class LoadingModel
  {
    public static Promise LoadingCompletePromise;
    public static Promise UnloadingCompletePromise;

    public static SceneType CurrentScene;
    public static SceneType NextScene;

    // Bootstrapper
    public static InitializationStep CurrentStep = InitializationStep.None;
  }
}
