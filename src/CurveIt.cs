using UnityEngine;

/// <summary>
/// Switches the world bend of the curved-world shaders on and off through a global shader value
/// (1 bent, 0 flat). MainUI flattens the world while the menu is open.
/// </summary>
public class CurveIt : MonoBehaviour
{
	const string bendProperty = "_CurveBend";

	static CurveIt instance;

	public static CurveIt Instance
	{
		get
		{
			// Found again after a scene load destroyed the last one.
			if (instance == null)
			{
				instance = FindObjectOfType<CurveIt>();
			}
			return instance;
		}
	}

	void Awake()
	{
		instance = this;
		EnableBend();
	}

	public void DisableBend()
	{
		Shader.SetGlobalFloat(bendProperty, 0);
	}

	public void EnableBend()
	{
		Shader.SetGlobalFloat(bendProperty, 1);
	}
}
