// Starts the game headless: sets up the scenes, loads the Startup scene and runs the player loop
// with the input stand-in reading commands (click, hold, console, wait, dump, quit) from stdin;
// logs each app state the game enters.
using System;
using UnityEngine;

namespace PELSALIA.AoK.Example
{
    public static class Program
    {
        public static void Main()
        {
            AppStateService.AddListenerToEnterState((previous, current) => Debug.Log("Entered " + current.GetType().Name));
            Scenes.Start();
            Engine.Run(Console.In);
        }
    }
}
