/*
 * Switches between a day and a night SkySetting, each with its own light object, skybox material
 * and ambient light. It also switches between a sky dome object and the plain skybox. IsDay swaps
 * the current setting and applies it, and UseSimpleSky picks the dome or the skybox.
 */
using UnityEngine;

[System.Serializable]
public class SkySetting
{
	public Material skyBox;
	public GameObject light;
	public float ambientIntensity;
	public Color ambientColor;
}

public class SkyManager : MonoBehaviour 
{
	public GameObject skyDome;
	public SkySetting daySky;
	public SkySetting nightSky;

	private SkySetting currentSky;
	
	private Camera mainCamera;

	void Awake()
	{
		mainCamera = Camera.main;
		currentSky = daySky;
	}

	public void UseSimpleSky(bool simple)
	{
		if (simple) {
			skyDome.SetActive(false);
			mainCamera.clearFlags = CameraClearFlags.Skybox;
			
			SetupSimpleSky();
		} else {
			skyDome.SetActive(true);
			// With the dome on, the current sky's light is turned off, but IsDay still turns the
			// new sky's light on when it switches.
			currentSky.light.SetActive(false);
		}
	}

	public void IsDay(bool day)
	{
		if (day && currentSky != daySky)
		{
			// The light of the sky being left goes off, so only one of the two shines.
			currentSky.light.SetActive(false);
			currentSky = daySky;
			SetupSimpleSky();
		}
		else if(!day && currentSky != nightSky)
		{
			currentSky.light.SetActive(false);
			currentSky = nightSky;
			SetupSimpleSky();
		}
	}

	private void SetupSimpleSky()
	{
		currentSky.light.SetActive(true);
		RenderSettings.skybox = currentSky.skyBox;
		RenderSettings.ambientLight = currentSky.ambientColor;
		RenderSettings.ambientIntensity = currentSky.ambientIntensity;
	}
}
