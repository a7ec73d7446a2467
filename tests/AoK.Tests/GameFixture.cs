// Starts the game-server stand-in in-process and the game through example/'s scene setup, once per
// test run, and runs the engine until the home farm is entered. All tests share this one game.
using System;
using PELSALIA.AoK;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AoK.Tests
{
	public static class GameFixture
	{
		static readonly Lazy<GameServer.Server> server = new Lazy<GameServer.Server>(Boot);

		/// <summary>The running server stand-in; the first use starts server and game.</summary>
		public static GameServer.Server Server => server.Value;

		public static void Start() => _ = server.Value;

		static GameServer.Server Boot()
		{
			var s = new GameServer.Server();
			s.Start();
			PELSALIA.AoK.Example.Scenes.Start();
			if (!Engine.RunUntil(() => AppStateService.CurrentState() is HomeIsoGameState, 60))
				throw new InvalidOperationException("The game did not reach the home farm: " + AppStateService.CurrentState());
			return s;
		}
	}
}
