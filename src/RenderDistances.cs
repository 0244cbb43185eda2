/*
 * Applies a quality preset to the main camera: spherical per-layer cull distances for props, NPCs
 * and traffic, plus the far clip plane and the fog range.
 */
using UnityEngine;

public class RenderDistances : MonoBehaviour
{
	Camera camera;
	public LayerMask props,npcs,cars;
	void Awake()
	{
		if(camera==null)
		{
			camera = Camera.main;
		}
	}

	public void ChangeCameraSettings(QualitySetting currentQuality)
	{
		camera.layerCullSpherical=true;
		// One slot per Unity layer; layers left at 0 fall back to the far clip plane.
		float[] distances = new float[32];
		distances[LayerMask.NameToLayer("Props")]=currentQuality.propDistance;
		distances[LayerMask.NameToLayer("NPCs")]=currentQuality.npcDistance;
		distances[LayerMask.NameToLayer("Traffic AI")]=currentQuality.carDistance;
		
		camera.layerCullDistances = distances;
		camera.farClipPlane = currentQuality.clippingDistance;

		RenderSettings.fog=true;
		RenderSettings.fogStartDistance=currentQuality.fogStart;
		RenderSettings.fogEndDistance=currentQuality.fogEnd;

	}
	
}
