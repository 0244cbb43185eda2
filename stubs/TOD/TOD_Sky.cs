// Stand-in for Time of Day (TOD_Sky): the sky's date and hour (Cycle) and whether it is night;
// TOD_Time advances the Cycle with game time, a full day in DayLengthInMinutes. The TOD enums are in src.
using System;
using UnityEngine;

public class TOD_Sky : MonoBehaviour
{
	static TOD_Sky instance;
	static TOD_Sky() { Engine.ResetHooks += () => instance = null; }
	public static TOD_Sky Instance => instance != null ? instance : (instance = FindObjectOfType<TOD_Sky>());

	public TOD_CycleParameters Cycle = new TOD_CycleParameters();
	/// <summary>Daylight hours: night is before SunriseTime and from SunsetTime on.</summary>
	public float SunriseTime = 6f, SunsetTime = 18f;

	public bool IsNight => Cycle.Hour < SunriseTime || Cycle.Hour >= SunsetTime;
	public bool IsDay => !IsNight;

	void Awake() { instance = this; }
}

[Serializable]
public class TOD_CycleParameters
{
	public float Hour = 12f;
	public int Day = 1, Month = 1, Year = 2000;

	public DateTime DateTime
	{
		get { return new DateTime(Year, Month, Day).AddHours(Mathf.Clamp(Hour, 0f, 23.9999f)); }
		set { Year = value.Year; Month = value.Month; Day = value.Day; Hour = (float)value.TimeOfDay.TotalHours; }
	}
}

/// <summary>Beside TOD_Sky: moves its clock on with scaled game time.</summary>
public class TOD_Time : MonoBehaviour
{
	public float DayLengthInMinutes = 30f;
	public bool ProgressTime = true;
	TOD_Sky sky;

	void Update()
	{
		if (sky == null) sky = GetComponent<TOD_Sky>();
		if (sky == null || !ProgressTime || DayLengthInMinutes <= 0f) return;
		sky.Cycle.DateTime = sky.Cycle.DateTime.AddHours(Time.deltaTime * 24.0 / (DayLengthInMinutes * 60.0));
	}
}
