using System.Collections.Generic;
using System.Reflection;
using PELSALIA.AoK;
using Xunit;
using UnityEngine;
using Xunit.Abstractions;
namespace AoK.Tests
{
	public class ZzDebug13
	{
		readonly ITestOutputHelper o; public ZzDebug13(ITestOutputHelper o) { this.o = o; }
		[Fact]
		public void ListActions()
		{
			GameFixture.Start();
			Engine.Step(2);
			o.WriteLine("active " + OutskirtDiscountService.TryGetActiveEvent(out var ev) + " " + ev + " restricted " + OutskirtDiscountService.IsRestricted(ev) + " max " + OutskirtsService.HasMaxLevelReached(PELSALIA.AoK.Generated.Balancing.OutskirtsType.HiddenStash));
			o.WriteLine("dog " + Engine.FindActive("Outskirts/Doghouse").transform.position + " cam " + CameraService.MainCamera.CameraPosition + " league " + Engine.FindActive("Outskirts/League").transform.position);
			foreach (var n in new[] { "openList", "secondaryList" })
				foreach (var e in (IList<IActionButtonElement>)typeof(ActionButtonService).GetField(n, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))
					o.WriteLine(n + ": " + e.GetType().Name + " " + e.ActionType);
		}
	}
}
