// Starts the game headless: sets up the scenes, loads the Startup scene and runs the player loop
// with the input stand-in reading commands (click, hold, console, wait, dump, quit) from stdin.
using System;
using UnityEngine;

namespace PELSALIA.AoK.Example
{
    public static class Program
    {
        public static void Main()
        {
            Scenes.Start();
            Engine.Run(Console.In);
        }
    }
}
