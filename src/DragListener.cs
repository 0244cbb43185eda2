/*
 * On drag, moves cam to the raw mouse screen position.
 */
using UnityEngine;

public class DragListener : MonoBehaviour {
	public Transform cam;
	public void OnDrag() {
		cam.position = Input.mousePosition;
	}
}
