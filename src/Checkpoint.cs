/*
 * Spins the first child forever, one turn per five seconds, and tints it checkpointColor.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
	public Color checkpointColor = Color.green;

	// Use this for initialization
	void Start()
	{
		Transform[] rings = GetComponentsInChildren<Transform>();

		// Index 0 is this object itself.
		if(rings.Length > 1)
		{
			LeanTween.rotateAround(rings[1].gameObject, new Vector3(0.0f, 1.0f, 0.0f), 360.0f, 5.0f).setRepeat(-1);

			rings[1].GetComponent<MeshRenderer>().material.color = checkpointColor;
		}
	}
}
