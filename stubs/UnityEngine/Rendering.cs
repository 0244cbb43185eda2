// Stand-in for UnityEngine's rendering types: Renderer and its kinds, MeshFilter, Camera, Light,
// FlareLayer, ParticleSystem, QualitySettings, RenderSettings, Gizmos, Graphics. Nothing is drawn:
// they hold the values set on them. A renderer is visible when an enabled camera has its bounds in
// view. QualitySettings and RenderSettings start over on Engine.ResetHooks.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Renderer : Component
	{
		public bool enabled = true;
		/// <summary>The shared materials; a blank one unless the scene sets them.</summary>
		public Material[] sharedMaterials = { new Material() };
		// The array of this renderer's own copies (a clone's copied array is another array, so it makes its own).
		Material[] own;

		/// <summary>Unity's rule: the first read gives this renderer its own copies of the shared materials.</summary>
		public Material[] materials
		{
			get
			{
				if (own != sharedMaterials)
					own = sharedMaterials = Array.ConvertAll(sharedMaterials, m => m == null ? null : new Material(m) { name = m.name + " (Instance)" });
				return (Material[])own.Clone();
			}
			set { own = sharedMaterials = (Material[])value.Clone(); }
		}
		public Material material
		{
			get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
			set { materials = new[] { value }; }
		}

		internal virtual Mesh BoundsMesh { get { MeshFilter f = GetComponent<MeshFilter>(); return f != null ? f.sharedMesh : null; } }

		/// <summary>The world box around the mesh (a unit box when there is none).</summary>
		public Bounds bounds
		{
			get
			{
				Mesh mesh = BoundsMesh;
				Bounds local = mesh != null ? mesh.bounds : new Bounds(Vector3.zero, Vector3.one);
				Bounds world = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
				for (int i = 0; i < 8; i++)
				{
					Vector3 e = local.extents;
					Vector3 corner = local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
					world.Encapsulate(transform.TransformPoint(corner));
				}
				return world;
			}
		}

		/// <summary>True while enabled on an active object and some enabled camera has the bounds in its view.</summary>
		public bool isVisible
		{
			get
			{
				if (!enabled || go == null || !go.activeInHierarchy || go.IsPrefab) return false;
				Bounds b = bounds;
				foreach (Camera c in Object.FindObjectsOfType<Camera>()) if (c.Sees(b)) return true;
				return false;
			}
		}
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		internal override Mesh BoundsMesh => sharedMesh;
	}
	public class MeshFilter : Component { public Mesh sharedMesh; }

	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public partial class Camera : Behaviour
	{
		const float FieldOfView = 60f, NearClipPlane = 0.3f;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public float farClipPlane = 1000f;
		public float orthographicSize = 5f;
		public float[] layerCullDistances = new float[32];
		public bool layerCullSpherical;

		/// <summary>The first enabled camera tagged "MainCamera" on an active object.</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject g in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera c = g.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		// A box is in view when it reaches into the view cone between the near and far planes.
		internal bool Sees(Bounds b)
		{
			if (!isActiveAndEnabled) return false;
			Vector3 p = transform.InverseTransformPoint(b.center);
			float r = b.extents.magnitude;
			if (p.z + r < NearClipPlane || p.z - r > farClipPlane) return false;
			float h = Mathf.Tan(FieldOfView * 0.5f * Mathf.Deg2Rad) * Math.Max(p.z, 0f), w = h * Screen.width / Screen.height;
			return Mathf.Abs(p.x) <= w + r && Mathf.Abs(p.y) <= h + r;
		}
	}

	public class Light : Behaviour { public Color color = Color.white; }
	public class FlareLayer : Behaviour { }

	public partial class ParticleSystem : Component
	{
		public float emissionRate = 10f;
		bool playing = true;
		public bool isPlaying => playing;
		public void Stop() { playing = false; }
		public void Emit(int count) { }
	}

	public enum ColorSpace { Uninitialized = -1, Gamma = 0, Linear = 1 }

	public static class QualitySettings
	{
		static int level;
		static QualitySettings() { Engine.ResetHooks += () => level = 0; }
		public static ColorSpace activeColorSpace => ColorSpace.Gamma;
		public static void SetQualityLevel(int index) { level = index; }
		public static int GetQualityLevel() => level;
	}

	public static class RenderSettings
	{
		static RenderSettings() { Engine.ResetHooks += Clear; }
		static void Clear()
		{
			fog = false; fogStartDistance = 0f; fogEndDistance = 300f;
			ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f); ambientIntensity = 1f; skybox = null;
		}
		public static bool fog { get; set; }
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; } = 300f;
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static float ambientIntensity { get; set; } = 1f;
		public static Material skybox { get; set; }
	}

	public static class Gizmos
	{
		public static Color color { get { return Color.white; } set { } }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}
}

// src only names this namespace (a using); it needs one type to exist.
namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
