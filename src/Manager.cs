/*
 * Holds shared scene references; the StonerController is found in Awake so other scripts can use
 * it from Start.
 */
using UnityEngine;

public class Manager : dalreno.Singleton<Manager>
{
	public StonerController stoner;
	public UnityEngine.Audio.AudioMixerGroup sfx;

	public LayerMask targetLayers;
	
	public Color burntColor;

	void Awake()
	{
		stoner = FindObjectOfType<StonerController>();
	}

	void Start()
	{

	}
}
