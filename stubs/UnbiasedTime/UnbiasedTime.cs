// Stand-in for the UnbiasedTime plugin (cheat-proof device time): Now() answers DateTime.Now shifted
// by the public static Offset, which tests and the host set to simulate real time passing.
using System;
using UnityEngine;

public class UnbiasedTime
{
	static UnbiasedTime instance;
	/// <summary>Added to the clock; reset to zero with the engine.</summary>
	public static TimeSpan Offset = TimeSpan.Zero;

	static UnbiasedTime()
	{
		Engine.ResetHooks += () => Offset = TimeSpan.Zero;
	}

	public static UnbiasedTime Instance => instance ?? (instance = new UnbiasedTime());

	public DateTime Now()
	{
		return DateTime.Now + Offset;
	}
}
