using UnityEngine;

/// <summary>
/// Measures seconds of game time since it was made or last reset.
/// </summary>
public class StopWatch
{
	float start;

	public StopWatch()
	{
		Reset();
	}

	public void Reset()
	{
		start = Time.time;
	}

	public float GetTime()
	{
		return Time.time - start;
	}
}
