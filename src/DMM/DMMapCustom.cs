/*
 * Draws one custom image as a UI icon on the shared DMMap panel and registers itself as
 * DMMap.instance.map, whose customScale zone icons multiply into their own scale. Start builds the
 * icon from the shared prefab and must run before UpdateIcons. Each UpdateIcons call moves the
 * icon to this object's UI position, rotates it and scales it inversely to the loaded config's
 * zoom. Enabling and disabling the component show and hide the icon, and destroying the component
 * destroys the icon.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DMM
{
	public class DMMapCustom : MonoBehaviour
	{

		public Sprite icon;

		public GameObject parent;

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

		Image img;

		[HideInInspector]
		public Vector3 mapPosition = Vector3.zero;

		public float rotationOffset = -90f;

		public string iconName = "Unknown";

		public float customScale = 1f;
		// Use this for initialization
		public void Start()
		{
			
			if (LayerMask.NameToLayer ("DMMap") == -1) {
				Debug.LogError ("[DMMap] - Layer is missing.  See the readme.txt");
			}


			// An icon that may show off the map is also treated as visible on the full map, so
			// UpdateIcons never hides it there.
			if (visibleOffMap) {
				visibleOnFullMap = true;
			}

			iconGO = Instantiate (DMMap.instance.iconPrefab);
		
			iconGO.name = iconName;
			iconGO.transform.SetParent (DMMap.instance.mapPanel.transform);
			// As the first sibling, this icon sits at the top of the panel's child order, so icons
			// added later draw over it.
			iconGO.transform.SetAsFirstSibling ();
			MapIcon mi = iconGO.GetComponent<MapIcon> ();
			img = mi.image;
			img.sprite = icon;
			img.color = tint;
			// The Image reference is kept in img before the MapIcon component is destroyed. Only
			// the component is removed, and the image stays usable.
			iconGO.GetComponent<RectTransform> ().sizeDelta = Vector2.one * 1000;
			Destroy (mi);
			RotateIcon ();

			iconGO.transform.localScale = Vector3.one;
			DMMap.instance.map = this;

		}

		void OnDisable()
		{
			// iconGO is null until Start creates it, and OnEnable runs before Start, so both
			// handlers check for null. Disabling hides the icon unless visibleOnDisable is set.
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
			// With both flags, the angle is the object's angle on the map plane less the camera's:
			// for XY, an object at z 30 and a camera at z 10 give 20 degrees. With rotate alone
			// the icon follows the object, with rotateWithMap alone it follows the camera, and
			// with neither it resets to 0.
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
			// Config index 1 is treated as the full map, where the image is hidden unless
			// visibleOnFullMap is set.
			if (!visibleOnFullMap && DMMap.instance.loadedConfig == 1) {
				img.enabled = false;
			} else {
				img.enabled = true;
			}
			mapPosition.z = 0f;
			RotateIcon ();
			iconGO.transform.localPosition = mapPosition;
				// The scale is customScale * 500 / zoom, so a zoom of 250 with customScale 1 gives
				// a scale of 2, and a higher zoom shrinks the icon.
				float iscale = customScale;
				float zoom = DMMap.instance.configs [DMMap.instance.loadedConfig].zoom;
				iconGO.transform.localScale = new Vector3 (iscale * (500f / zoom), iscale * (500f / zoom), iscale * (500f / zoom));
		}

		public void OnDestroy()
		{			
			if (DMMap.instance == null) {
				return;
			}
			// The icon is destroyed only while the DMMap and its icons list still exist.
			if (DMMap.instance.icons != null) {
				DestroyImmediate (iconGO);
			}
		}
	}

}
