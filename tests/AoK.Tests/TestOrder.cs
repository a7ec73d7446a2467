// Runs the test classes in a fixed order: they share one game. The tutorial test plays the new
// player's tutorial first (GameFixture.Start skips it when that test did not run); the start's test
// must see the player state as the server stand-in starts it; the connection tests, which stop the
// server, run last.
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

[assembly: TestCollectionOrderer("AoK.Tests.TestOrder", "AoK.Tests")]

namespace AoK.Tests
{
	public class TestOrder : ITestCollectionOrderer
	{
		static readonly string[] Order =
		{
			"PromiseTests", "TutorialTests", "StartTests", "FarmTests", "ProductionTests", "QuestTests", "CoopTests",
			"EventTests", "SocialTests", "ShopTests", "ConsoleTests", "ConnectionTests"
		};

		public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections) =>
			collections.OrderBy(c => Rank(c.DisplayName));

		static int Rank(string name)
		{
			var i = Array.FindIndex(Order, o => name.EndsWith("." + o, StringComparison.Ordinal));
			return i < 0 ? Order.Length : i;
		}
	}
}
