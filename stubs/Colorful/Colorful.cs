// Stand-in for the Colorful image effects: BaseEffect (a camera effect with its material) and the effects
// src turns on and sets: Wiggle, ChromaticAberration, Pixelate, ChannelMixer. Nothing is drawn: they hold
// the values set on them. BleachBypass, Colorspace and CLib are in src/Colorful.
using UnityEngine;

namespace Colorful
{
	public abstract class BaseEffect : MonoBehaviour
	{
		Material material;
		protected Material Material => material ?? (material = new Material((Shader)null) { name = GetType().Name });

		protected virtual void OnRenderImage(RenderTexture source, RenderTexture destination)
		{
			Graphics.Blit(source, destination);
		}
	}

	public class Wiggle : BaseEffect
	{
		public float Frequency = 12f;
		public float Amplitude = 0.01f;
	}

	public class ChromaticAberration : BaseEffect
	{
		public float RedRefraction = 1f, GreenRefraction = 1f, BlueRefraction = 1f;
	}

	public class Pixelate : BaseEffect
	{
		public float Scale = 80f;
	}

	public class ChannelMixer : BaseEffect { }
}
