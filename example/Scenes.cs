// The host's part of the scenes: what each scene of the game holds at its start.
// Each scene's root objects are JSON files in Assets/Scenes/<SceneType>/ (copied from src/Assets),
// spawned in file-name order when the game loads that scene.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace PELSALIA.AoK.Example
{
    public static class Scenes
    {
        /// <summary>Folder of the game's assets in the build output.</summary>
        public static string AssetsFolder => Path.Combine(AppContext.BaseDirectory, "Assets");

        /// <summary>Registers every SceneType with the engine stand-in.</summary>
        public static void Register()
        {
            foreach (SceneType scene in Enum.GetValues(typeof(SceneType)))
            {
                if (scene == SceneType.None) continue;
                var folder = Path.Combine(AssetsFolder, "Scenes", scene.ToString());
                Engine.RegisterScene(scene.ToString(), () => SpawnRoots(folder));
            }
        }

        static void SpawnRoots(string folder)
        {
            if (!Directory.Exists(folder)) return;
            foreach (var file in Directory.GetFiles(folder, "*.json").OrderBy(f => f, StringComparer.Ordinal))
            {
                JsonAssets.Spawn(file);
            }
        }

        /// <summary>Registers the scenes and loads the first one, as the player does on start.</summary>
        public static void Start()
        {
            Register();
            UnityEngine.SceneManagement.SceneManager.LoadScene(SceneType.Startup.ToString());
        }
    }
}
