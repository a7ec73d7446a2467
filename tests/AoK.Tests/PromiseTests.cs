/*
 * Checks that Promise.Sequence calls its step factories in order, stops after the first rejected
 * step, and hands that rejection to the resulting promise's error callback.
 */
using System;
using PELSALIA.AoK;
using Xunit;

namespace AoK.Tests
{
	public class PromiseTests
	{
		[Fact]
		public void SequenceStopsAtTheFirstRejectionAndRejectsTheResult()
		{
			var ran = 0;
			Exception error = null;
			Promise.Sequence(
					() => { ran++; return Promise.Resolved(); },
					() => { ran++; return Promise.Rejected(new Exception("step 2")); },
					() => { ran++; return Promise.Resolved(); })
				.Then(() => { }, e => error = e);

			// The third factory never runs, so ran stays at 2. The asserts follow Then directly,
			// so the test expects the callbacks to have run synchronously.
			Assert.Equal(2, ran);
			Assert.Equal("step 2", error?.Message);
		}
	}
}
