/*
 * Show-me action: check whether it can run, run it, and reset it.
 */
using PELSALIA.AoK.Generated.Protobuf;
using UnityEngine;

namespace PELSALIA.AoK
{
	public interface IShowMeAction
	{
		bool CanShowMe();
		void RunShowMe();
		void Reset();
	}	
}
