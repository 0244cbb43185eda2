// Stand-in for the Ultimate Toon Water script (UltimateToonWaterC): its config (the colour texture
// ratio the day/night lighting sets) and Init, which would apply the config to the water material.
// Nothing is drawn.
using System;
using UnityEngine;

public class UltimateToonWaterC : MonoBehaviour
{
	[Serializable]
	public class Config
	{
		public float colorTextureRatio;
	}

	public Config config = new Config();

	public void Init()
	{
	}
}
