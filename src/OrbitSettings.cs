/// <summary>
/// Settings of the old camera's orbit mode, which has no behaviour yet.
/// </summary>
[System.Serializable]
public class OrbitSettings
{
}
