/// <summary>
/// Limits of the camera's dragged height offset.
/// </summary>
[System.Serializable]
public class HeightClamp
{
	public float min = -2f;
	public float max = 5f;
}
