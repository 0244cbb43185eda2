// Stand-in for Camera Path Animator (CameraPathAnimator): Play runs the path for animationTime
// seconds of game time; on the way, each path event sends its message to its target object when its
// time is reached (the scene wires these, e.g. the intro's StartPart2); at the end AnimationFinished
// is raised. The camera is not moved.
using System;
using System.Collections.Generic;
using UnityEngine;

public class CameraPathAnimator : MonoBehaviour
{
	[Serializable]
	public class PathEvent
	{
		public float time;
		public GameObject target;
		public string methodName;
	}

	public float animationTime = 10f;
	public bool playOnStart;
	/// <summary>Events at or before animationTime, sent in time order.</summary>
	public List<PathEvent> events = new List<PathEvent>();
	public event Action AnimationFinished;
	public bool isPlaying { get; private set; }
	float time;
	int next;

	void Start()
	{
		if (playOnStart) Play();
	}

	public void Play()
	{
		events.Sort((a, b) => a.time.CompareTo(b.time));
		time = 0f;
		next = 0;
		isPlaying = true;
	}

	public void Stop()
	{
		isPlaying = false;
	}

	void Update()
	{
		if (!isPlaying) return;
		time += Time.deltaTime;
		while (isPlaying && next < events.Count && events[next].time <= time)
		{
			PathEvent e = events[next++];
			if (e.target != null) e.target.SendMessage(e.methodName);
		}
		if (isPlaying && time >= animationTime)
		{
			isPlaying = false;
			if (AnimationFinished != null) AnimationFinished();
		}
	}
}
