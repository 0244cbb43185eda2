/*
 * Shows a zone object as an icon on the DMMap panel and keeps it in DMMap.instance.zones for as
 * long as it lives. Start registers the zone and builds its icon from the shared prefab.
 * UpdateIcons, called after Start, moves the icon to the object's UI position. If the object lies
 * beyond the config's threshold, it pins the icon to that edge, optionally with a direction
 * sprite. It then scales the icon either by zoom or by the global icon scale. Zoom scaling reads
 * DMMap.instance.map, so a DMMapCustom must have started first.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DMM
{
	public class DMMapZone : MonoBehaviour
	{


		public Sprite icon;

		public Text letter;

		public Color32 tint;

		public GameObject iconGO;

		Material mat;

		public bool rotate;

		public bool rotateWithMap;

		public bool visibleOffMap;

		public bool visibleOnFullMap;

		public bool visibleOnDisable;

		public bool useDirectionIndicator;

		public Sprite directionIcon;

		public bool scaleWithZoom = true;

		public bool showLetter;

		public bool playerIcon;

		Image img;

		[HideInInspector]
		public Vector3 mapPosition = Vector3.zero;

		public float rotationOffset = -90f;

		public string iconName = "Unknown";

		public float customScale = 1f;

		public int order = 100;
		// Use this for initialization
		public void Start()
		{
			if (LayerMask.NameToLayer ("DMMap") == -1) {
				Debug.LogError ("[DMMap] - Layer is missing.  See the readme.txt");
			}
			if (visibleOffMap) {
				visibleOnFullMap = true;
			}

			// The zone joins the shared zones list before its icon exists, and OnDestroy removes
			// it again.
			DMMap.instance.zones.Add (this);
			iconGO = Instantiate (DMMap.instance.iconPrefab);
		
			iconGO.name = iconName;
			iconGO.transform.SetParent (DMMap.instance.mapPanel.transform);
			MapIcon mi = iconGO.GetComponent<MapIcon> ();
			mi.iconData = null;
			img = mi.image;
			img.sprite = icon;
			img.color = tint;
			if (showLetter) {
				letter = mi.text;
				// The letter is the first character of iconName, so iconName must not be empty
				// when showLetter is set.
				letter.text = (iconName.Substring (0, 1)) [0].ToString ();
				letter.color = tint;
				letter.enabled = true;
			}
			RotateIcon ();
			// The starting scale is the loaded config's globalIconScale, and the first UpdateIcons
			// call replaces it.
			iconGO.transform.localScale = new Vector3 (DMMap.instance.configs[DMMap.instance.loadedConfig].globalIconScale,DMMap.instance.configs[DMMap.instance.loadedConfig].globalIconScale,DMMap.instance.configs[DMMap.instance.loadedConfig].globalIconScale);
		}



		void OnDisable()
		{
			// iconGO is null until Start runs, so these checks let OnEnable and OnDisable run
			// safely before it.
			if (iconGO != null && !visibleOnDisable) {
				iconGO.SetActive (false);
			}
		}
		void OnEnable()
		{

			if (iconGO != null) {
				iconGO.SetActive (true);
			}
		}

		void RotateIcon ()
		{
			// With both flags, the angle is the object's plane angle minus the camera's: for XY,
			// an object at z 30 and a camera at z 10 give 20 degrees. With rotate alone the icon
			// follows the object, with rotateWithMap alone it follows the camera, and otherwise
			// the angle is 0.
			if (rotateWithMap && rotate) {

				float angle = 0f;
				switch (DMMap.instance.orientation) {
				case (MapOrientation.XY):
					angle = gameObject.transform.rotation.eulerAngles.z - DMMap.instance.DMMapCamera.transform.eulerAngles.z;

					break;
				case(MapOrientation.XZ):
					angle = -gameObject.transform.rotation.eulerAngles.y + DMMap.instance.DMMapCamera.transform.eulerAngles.y;

					break;
				case (MapOrientation.YZ):
					angle = -gameObject.transform.rotation.eulerAngles.x - DMMap.instance.DMMapCamera.transform.eulerAngles.x;

					break;


				}
				iconGO.GetComponent<Image> ().transform.rotation = Quaternion.AngleAxis (angle, Vector3.forward);
			}
			else if (rotate) {

				float angle = 0f;
				switch (DMMap.instance.orientation) {
				case (MapOrientation.XY):
					angle = gameObject.transform.rotation.eulerAngles.z;

					break;
				case(MapOrientation.XZ):
					angle = -gameObject.transform.rotation.eulerAngles.y;

					break;
				case (MapOrientation.YZ):
					angle = -gameObject.transform.rotation.eulerAngles.x;

					break;


				}
				iconGO.GetComponent<Image> ().transform.rotation = Quaternion.AngleAxis (angle, Vector3.forward);
			}
			else if (rotateWithMap) {

				float angle = 0f;
				switch (DMMap.instance.orientation) {
				case (MapOrientation.XY):
					angle = -DMMap.instance.DMMapCamera.transform.eulerAngles.z;

					break;
				case(MapOrientation.XZ):
					angle = DMMap.instance.DMMapCamera.transform.eulerAngles.y;

					break;
				case (MapOrientation.YZ):
					angle = -DMMap.instance.DMMapCamera.transform.eulerAngles.x;

					break;





				}
				iconGO.GetComponent<Image> ().transform.rotation = Quaternion.AngleAxis (angle, Vector3.forward);
			}
			else {
				iconGO.GetComponent<Image> ().transform.rotation = Quaternion.AngleAxis (0, Vector3.forward);
			}
		}

		public void UpdateIcons()
		{
			mapPosition = DMMap.instance.WorldtoUI (gameObject.transform.position);
			// Config index 1 counts as the full map, where the image is hidden unless
			// visibleOnFullMap is set.
			if (!visibleOnFullMap && DMMap.instance.loadedConfig == 1) {
				img.enabled = false;
			} else {
				img.enabled = true;
			}
			mapPosition.z = 0f;

			if (visibleOffMap) {
				float iconMaxDistance = DMMap.instance.configs [DMMap.instance.loadedConfig].iconDistanceThreshold;
				// Beyond the threshold the icon is clamped to a circle of that radius, so a
				// position of (0, 200) with a threshold of 100 becomes (0, 100).
				if (mapPosition.magnitude > iconMaxDistance) {

					mapPosition = Vector3.ClampMagnitude (mapPosition, iconMaxDistance);

					iconGO.transform.localPosition = mapPosition;

					if (useDirectionIndicator) {
						img.sprite = directionIcon;
						// The direction sprite points outward from the centre. For (0, 100), atan2
						// gives 90 degrees, and the default offset of -90 turns that to 0.
						float an = Mathf.Atan2 (mapPosition.y, mapPosition.x) + Mathf.Deg2Rad * (rotationOffset);
						img.transform.rotation = Quaternion.AngleAxis (Mathf.Rad2Deg * (an), Vector3.forward);
					}
					else {
						// The normal sprite is put back whenever the direction indicator is not in
						// use, undoing an earlier swap.
						img.sprite = icon;
						RotateIcon ();
					}
				}
				else {
					RotateIcon ();
					img.sprite = icon;
					iconGO.transform.localPosition = mapPosition;
				}
			}
			else {
				RotateIcon ();
				iconGO.transform.localPosition = mapPosition;
			}
			float iscale;
			if (scaleWithZoom) {
				// Zoom scaling multiplies this zone's customScale by the custom map's, then by 500
				// / zoom. A zone scale of 1, a map scale of 2 and a zoom of 250 give 4.
				iscale = customScale * DMMap.instance.map.customScale;
				float zoom = DMMap.instance.configs [DMMap.instance.loadedConfig].zoom;
				// A near-zero zoom is replaced by 0.001 carrying zoom's sign. Since Mathf.Sign(0)
				// is 1, a zoom of 0 gives a scale of iscale * 500000 rather than a division by
				// zero.
				if (Mathf.Abs (zoom) < 0.0001f) {
					zoom = .001f * Mathf.Sign(zoom);
				}
				iconGO.transform.localScale = new Vector3 (iscale * (500f / zoom), iscale * (500f / zoom), iscale * (500f / zoom));
			}
			else {
				iscale = DMMap.instance.configs [DMMap.instance.loadedConfig].globalIconScale;
				iconGO.transform.localScale = new Vector3 (iscale,iscale,iscale);
			}
		}

		public void OnDestroy()
		{			
			if (DMMap.instance == null) {
				return;
			}
			// The zone is removed and its icon destroyed only while the DMMap and its zones list
			// still exist.
			if (DMMap.instance.zones != null) {
				DMMap.instance.zones.Remove (this);
				DestroyImmediate (iconGO);
			}
		}
	}

}
