/*
 * Timer entry: a callback, a float end timestamp, a name, and ToString.
 */
namespace PELSALIA.AoK
{
	public interface ITimer
	{
		void TimerCall();
		float EndTimeStamp { get; }
		string Name { get; }

		string ToString();
	}
}
