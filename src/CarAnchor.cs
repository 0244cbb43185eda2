using UnityEngine;

/// <summary>
/// Marks where the Carjack skill page puts its car preview, and holds the preview shown now.
/// </summary>
public class CarAnchor : MonoBehaviour
{
	[HideInInspector]
	public GameObject oldCar;
}
