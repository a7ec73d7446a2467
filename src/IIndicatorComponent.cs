/*
 * Indicator contracts: a component with a write-only Active switch that holds an indicator object,
 * and that object gives a position and handles taps.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
	public interface IIndicatorComponent
	{
		bool Active { set; }
		IIndicatorObject IndicatorObject { get; set; }
	}
	
	public interface IIndicatorObject
	{
		Vector3 IndicatorPosition { get; }
		void OnIndicatorTapped();
	}

}
