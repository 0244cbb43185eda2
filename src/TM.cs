/*
 * Tracks play time (unscaled) and world time (scaled by timeScale). It restores both, along with
 * the sky's date, from ASS.Instance in Awake and writes them back in OnSave.
 */
using UnityEngine;

public class TM : dalreno.Singleton<TM> 
{
	float timePlayed = 0;
	float timeWorld = 0;

	TOD_Sky sky;

	void Awake()
	{
		timePlayed = ASS.Instance.GetFloat ("timePlayed", 0.0f);
		timeWorld = ASS.Instance.GetFloat ("timeWorld", 0.0f);
		sky = FindObjectOfType <TOD_Sky>();
		long time = ASS.Instance.GetLong ("dateTime", 0);
		// A stored value of 0 means no date was saved, and the sky keeps its own date.
		if (time != 0)
			sky.Cycle.DateTime = System.DateTime.FromBinary (time);
	}
	
	public float TimeWorld
	{
		get { return timeWorld; }
	}
	
	public System.DateTime TimeReal
	{
		get {
			return UnbiasedTime.Instance.Now();
		}
	}

	void Update()
	{
		timePlayed += Time.unscaledDeltaTime;
		timeWorld += Time.deltaTime;
	}

	public void OnSave()
	{
		ASS.Instance.SetFloat ("timePlayed", timePlayed);
		ASS.Instance.SetFloat ("timeWorld", timeWorld);
		ASS.Instance.SetLong ("dateTime", sky.Cycle.DateTime.ToBinary());
	}

	public string GetTimeString()
	{
		System.DateTime date = sky.Cycle.DateTime;
		// For example, day 45 at 14:05 gives "DAY 45, 2:05 PM", with the AM/PM text following the
		// current culture.
		return ("DAY " + date.DayOfYear + ", " + date.ToString ("h:mm tt"));
	}

	public long SecondsSince(System.DateTime dt)
	{
		return (long)(UnbiasedTime.Instance.Now () - dt).TotalSeconds;
	}
}
