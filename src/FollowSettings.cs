/// <summary>
/// How the old follow camera trails its target in one mode.
/// </summary>
[System.Serializable]
public class FollowSettings
{
	public float distance = 6f;
	public float height = 3f;
	public float viewHeightRatio = 0.5f;
	public float velocityDamping = 1f;
	public float rotationDamping = 3f;
	public float heightDamping = 2f;
}
