using System.Linq;
using System.Reflection;
using PELSALIA.AoK;
using UnityEngine;
using Xunit;
namespace AoK.Tests
{
	public class ZzDebug9
	{
		[Fact]
		public void Dump()
		{
			var sb = new System.Text.StringBuilder();
			foreach (var pool in Object.FindObjectsOfType<ProgressIndicatorPool>())
			{
				var t = typeof(AGenericPool<AProgressIndicatorComponent>);
				var prefab = (Object)t.GetField("prefab", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pool);
				var stack = (System.Collections.Generic.Stack<AProgressIndicatorComponent>)t.GetField("pooledElements", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pool);
				sb.AppendLine($"{pool.name} prefab={(prefab == null ? "NULL" : prefab.name)} refnull={(object)prefab == null} pooled={stack.Count} destroyedPooled={stack.Count(e => e == null)} active={pool.ActiveElements.Count} destroyedActive={pool.ActiveElements.Count(e => e == null)} init={pool.HasBeenIntialized}");
			}
			System.IO.File.WriteAllText("/tmp/h9/pools.txt", sb.ToString());
		}
	}
}
