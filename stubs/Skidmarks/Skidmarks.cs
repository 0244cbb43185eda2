// Stand-in for the Skidmarks script: AddSkidMark records mark segments (position, normal, intensity,
// the segment it continues) in a ring of maxMarks and returns the new segment's index. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class Skidmarks : MonoBehaviour
{
	public class Mark
	{
		public Vector3 pos, normal;
		public float intensity;
		public int lastIndex;
	}

	public int maxMarks = 1024;
	public List<Mark> marks = new List<Mark>();
	int next;

	/// <summary>Adds a segment joined to <paramref name="lastIndex"/> (-1 starts a new strip).</summary>
	public int AddSkidMark(Vector3 pos, Vector3 normal, float intensity, int lastIndex)
	{
		Mark mark = new Mark { pos = pos, normal = normal, intensity = Mathf.Clamp01(intensity), lastIndex = lastIndex };
		int index = next;
		if (index < marks.Count) marks[index] = mark;
		else marks.Add(mark);
		next = (next + 1) % maxMarks;
		return index;
	}
}
