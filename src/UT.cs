using UnityEngine;

public static class UT
{
	public static float Distance(Vector3 transformPos, Vector3 otherPos)
	{
		// Returns the squared distance; compare it only against UT.Sqr values.
		return (otherPos-transformPos).sqrMagnitude;
	}

	public static float Sqr(float value)
	{
		return value*value;
	}
}
