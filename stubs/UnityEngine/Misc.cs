// Stand-in for the rest of UnityEngine that src uses: WWW, AssetBundle and Caching (there is no
// network here: a download is done at once with an error and no bundle), PropertyAttribute,
// HelpURLAttribute, and UnityEngine.Analytics (each event is logged with Debug.Log).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		public string error { get; private set; }
		public AssetBundle assetBundle => null;
		public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW { error = "no network: cannot download " + url };
		public void Dispose() { }
	}

	// Never made here (WWW gives none); it would hold no assets.
	public class AssetBundle : Object
	{
		public bool Contains(string name) => false;
		public AssetBundleRequest LoadAssetAsync(string name) => new AssetBundleRequest { isDone = true, progress = 1f };
	}
	public class AssetBundleRequest : AsyncOperation { public Object asset { get; internal set; } }

	public static class Caching { public static bool ready => true; }

	public abstract class PropertyAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class HelpURLAttribute : Attribute { public HelpURLAttribute(string url) { } }
}

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			Debug.Log("Analytics " + customEventName + " {" + string.Join(", ", eventData.Select(p => p.Key + ": " + p.Value)) + "}");
		}
	}
}
