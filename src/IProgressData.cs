/*
 * Exposes the remaining time of something in progress.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
	public interface IProgressData
	{
		ProgressTime RemainingTime { get; }
	}
}
