using UnityEngine;

public static class UT
{
	public static float SqrDistance(Vector3 transformPos, Vector3 otherPos)
	{
		// Compare the result only against UT.Sqr values.
		return (otherPos-transformPos).sqrMagnitude;
	}

	public static float Sqr(float value)
	{
		return value*value;
	}
}
