/*
 * Quality tiers for buoyancy, with Custom beside the three presets.
 */
using UnityEngine;

public enum BuoyancyQuality{
	Low,
	Medium,
	High,
	Custom
}
