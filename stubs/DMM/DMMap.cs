// Stand-in for the DMM map package: DMMap (the map: configs, camera, panels, world-to-map positions,
// icon updates each frame), DMMapIcon (an object's icon, shown as a MapIcon under the icon panel),
// DMMapConfig, DMMapShape, MapIcon, MapOrientation. DMMapCustom, DMMapZone and DMMapPoint are in src/DMM.
// Nothing is drawn: icons get positions, scales and visibility.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DMM
{
	public enum MapOrientation { XY, XZ, YZ }

	[Serializable]
	public class DMMapConfig
	{
		/// <summary>Half the map's view in world units (the map camera's orthographic size).</summary>
		public float zoom = 100f;
		public float globalIconScale = 1f;
		public float iconDistanceThreshold = 200f;
		public RectTransform uiPosition;
	}

	public class DMMap : MonoBehaviour
	{
		public static DMMap instance;
		static DMMap() { Engine.ResetHooks += () => instance = null; }

		public Canvas canvas;
		public Camera DMMapCamera;
		public GameObject mapImage, iconContainer;
		public RectTransform mapPanel, iconPanel;
		public Image overlayImage;
		public GameObject iconPrefab;
		/// <summary>0: the minimap, 1: the full map.</summary>
		public DMMapConfig[] configs = { new DMMapConfig(), new DMMapConfig { zoom = 500f } };
		public int loadedConfig;
		public MapOrientation orientation = MapOrientation.XZ;
		/// <summary>What the minimap (config 0) keeps in its middle, e.g. the player (set by the scene).</summary>
		public Transform target;
		[HideInInspector] public DMMapCustom map;
		[HideInInspector] public List<DMMapZone> zones = new List<DMMapZone>();
		[HideInInspector] public List<DMMapIcon> icons = new List<DMMapIcon>();

		void Awake() { instance = this; }

		public void LoadConfig(int index)
		{
			loadedConfig = index;
			ApplyConfig();
		}

		/// <summary>Puts the map camera over the object; answers the camera's new position.</summary>
		public Vector3 FocusOnObject(Transform target)
		{
			if (DMMapCamera == null) return target.position;
			Vector3 c = DMMapCamera.transform.position, t = target.position;
			if (orientation == MapOrientation.XZ) c = new Vector3(t.x, c.y, t.z);
			else if (orientation == MapOrientation.XY) c = new Vector3(t.x, t.y, c.z);
			else c = new Vector3(c.x, t.y, t.z);
			DMMapCamera.transform.position = c;
			return c;
		}

		/// <summary>A world point on the map panel, from the map's centre: 250 units span the zoom.</summary>
		public Vector3 WorldtoUI(Vector3 world)
		{
			Vector3 d = world - (DMMapCamera != null ? DMMapCamera.transform.position : Vector3.zero);
			float k = 250f / Mathf.Max(Mathf.Abs(configs[loadedConfig].zoom), 0.001f);
			if (orientation == MapOrientation.XZ) return new Vector3(d.x, d.z, 0f) * k;
			if (orientation == MapOrientation.XY) return new Vector3(d.x, d.y, 0f) * k;
			return new Vector3(d.z, d.y, 0f) * k;
		}

		void LateUpdate() { ApplyConfig(); }

		void ApplyConfig()
		{
			if (DMMapCamera != null) DMMapCamera.orthographicSize = configs[loadedConfig].zoom;
			if (loadedConfig == 0 && target != null) FocusOnObject(target);
			foreach (DMMapIcon i in icons.ToArray()) if (i != null) i.UpdateIcon();
			// Zones scale by the custom marker's scale, so they wait for it to have started.
			if (map == null) return;
			map.UpdateIcons();
			foreach (DMMapZone z in zones.ToArray()) if (z != null) z.UpdateIcons();
		}
	}

	/// <summary>An object's map icon: a copy of DMMap.iconPrefab (with a MapIcon) under the icon panel.</summary>
	public class DMMapIcon : MonoBehaviour
	{
		public Sprite icon, directionIcon;
		public string iconName = "Unknown";
		public Color32 tint = new Color32(255, 255, 255, 255);
		public bool rotate, rotateWithMap, scaleWithZoom = true, useDirectionIndicator, showLetter;
		public bool visibleOffMap, visibleOnDisable, visibleOnFullMap;
		[HideInInspector] public GameObject iconGO;
		Image img;

		void Start()
		{
			DMMap m = DMMap.instance;
			if (m == null || m.iconPrefab == null) return;
			iconGO = Instantiate(m.iconPrefab);
			iconGO.transform.SetParent(m.iconPanel != null ? m.iconPanel.transform : m.transform);
			MapIcon mi = iconGO.GetComponent<MapIcon>();
			mi.iconData = this;
			img = mi.image;
			if (showLetter && mi.text != null)
			{
				mi.text.text = iconName.Substring(0, 1);
				mi.text.color = tint;
				mi.text.enabled = true;
			}
			m.icons.Add(this);
			iconGO.SetActive(enabled || visibleOnDisable);
			UpdateIcon();
		}

		void OnEnable() { if (iconGO != null) iconGO.SetActive(true); }
		void OnDisable() { if (iconGO != null && !visibleOnDisable) iconGO.SetActive(false); }

		void OnDestroy()
		{
			if (DMMap.instance != null) DMMap.instance.icons.Remove(this);
			if (iconGO != null) Destroy(iconGO);
		}

		/// <summary>Called by DMMap each frame: name, sprite, tint, place on the map, scale, visibility.</summary>
		public void UpdateIcon()
		{
			DMMap m = DMMap.instance;
			DMMapConfig c = m.configs[m.loadedConfig];
			Vector3 p = m.WorldtoUI(transform.position);
			bool shown = visibleOnFullMap || visibleOffMap || m.loadedConfig != 1;
			iconGO.name = iconName;
			img.color = tint;
			img.sprite = icon;
			if (p.magnitude > c.iconDistanceThreshold)
			{
				shown &= visibleOffMap;
				p = Vector3.ClampMagnitude(p, c.iconDistanceThreshold);
				if (useDirectionIndicator) img.sprite = directionIcon;
			}
			img.enabled = shown;
			iconGO.transform.localPosition = p;
			float s = scaleWithZoom ? 500f / Mathf.Max(Mathf.Abs(c.zoom), 0.001f) : c.globalIconScale;
			iconGO.transform.localScale = Vector3.one * s;
		}
	}

	/// <summary>The UI half of an icon: its image and letter, and the icon it shows.</summary>
	public class MapIcon : MonoBehaviour
	{
		public Image image;
		public Text text;
		public DMMapIcon iconData;
	}

	public class DMMapShape : MonoBehaviour
	{
		public List<DMMapPoint> points = new List<DMMapPoint>();
		public void RemovePoint(DMMapPoint point) { points.Remove(point); }
	}
}
