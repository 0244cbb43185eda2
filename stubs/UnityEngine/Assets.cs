// Stand-in for UnityEngine's assets: Sprite, Texture, Texture2D, Material, Shader, Mesh, AudioClip,
// ScriptableObject, Resources. Blank placeholders: they carry a name and the values set on them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object { public int width = 1, height = 1; public FilterMode filterMode; public TextureWrapMode wrapMode; }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum TextureFormat { ARGB32, RGB24, RGBA32 }
	public class Texture2D : Texture
	{
		public Texture2D(int w, int h) { width = w; height = h; }
		public Texture2D(int w, int h, TextureFormat f, bool mip) : this(w, h) { }
		public void SetPixel(int x, int y, Color c) { }
		/// <summary>
		/// Always gives white, and SetPixel keeps nothing in this stub, unlike Unity, where a pixel
		/// that is set and applied reads back.
		/// </summary>
		public Color GetPixel(int x, int y) => Color.white;
		public void Apply() { }
	}
	public class RenderTexture : Texture { public RenderTexture(int w, int h, int d) { width = w; height = h; } }
	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
		public static Sprite Create(Texture2D t, Rect r, Vector2 pivot) => new Sprite { texture = t, rect = r };
	}
	public class Shader : Object
	{
		/// <summary>
		/// Never gives null in this stub, unlike Unity, which gives null for a shader name it
		/// cannot find.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
		public static int PropertyToID(string name) => name.GetHashCode();
		// Global shader values (the world bend); they start over on Engine.ResetHooks.
		static readonly Dictionary<string, float> globals = new Dictionary<string, float>();
		static Shader() { Engine.ResetHooks += globals.Clear; }
		public static void SetGlobalFloat(string name, float value) { globals[name] = value; }
		public static float GetGlobalFloat(string name) => globals.TryGetValue(name, out float v) ? v : 0f;
	}
	public class Material : Object
	{
		public Shader shader;
		public Texture mainTexture;
		public Vector2 mainTextureOffset, mainTextureScale = Vector2.one;
		public int renderQueue;
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Material(Shader s) { shader = s; }
		public Material(Material m) { shader = m.shader; mainTexture = m.mainTexture; color = m.color; foreach (var p in m.props) props[p.Key] = p.Value; name = m.name; }
		public Material() { }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetFloat(string n, float v) { props[n] = v; }
		public float GetFloat(string n) => props.TryGetValue(n, out object v) && v is float f ? f : 0f;
		public void SetInt(string n, int v) { props[n] = (float)v; }
		public int GetInt(string n) => (int)GetFloat(n);
		public void SetColor(string n, Color c) { props[n] = c; }
		public Color GetColor(string n) => props.TryGetValue(n, out object v) && v is Color c ? c : Color.white;
		public void SetVector(string n, Vector4 v) { props[n] = v; }
		public void SetTexture(string n, Texture t) { props[n] = t; }
		public Texture GetTexture(string n) => props.TryGetValue(n, out object v) ? v as Texture : null;
		public bool HasProperty(string n) => true;
		public void EnableKeyword(string k) { props["kw:" + k] = 1f; }
		public void DisableKeyword(string k) { props.Remove("kw:" + k); }
	}
	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public int[] triangles = new int[0];
		public Color[] colors = new Color[0];
		public Bounds bounds = new Bounds(Vector3.zero, Vector3.one);
		public void RecalculateNormals() { }
		public void RecalculateBounds() { }
		public void MarkDynamic() { }
	}
	public class AudioClip : Object { public float length = 1f; }
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
	}
	public class TextAsset : Object { public string text = ""; public byte[] bytes = new byte[0]; }

	public static class Resources
	{
		/// <summary>What the host puts where the game would load it from a Resources folder.</summary>
		public static readonly Dictionary<string, Object> Registry = new Dictionary<string, Object>();
		public static Object Load(string path) => Registry.TryGetValue(path, out Object o) ? o : null;
		public static T Load<T>(string path) where T : Object => Load(path) as T;
		/// <summary>
		/// The type is ignored, so whatever is registered at the path comes back, unlike Unity,
		/// which loads only an object of that type.
		/// </summary>
		public static Object Load(string path, Type t) => Load(path);
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true, progress = 1f };
	}
}
