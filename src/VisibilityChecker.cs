using UnityEngine;

/// <summary>
/// A probe CarManager moves to a spawn node to ask whether a car there would be seen. It needs a
/// Renderer, sized like a car by its scale; one is added when the scene gave none.
/// </summary>
public class VisibilityChecker : MonoBehaviour
{
	private Renderer probe;

	void Awake()
	{
		probe = GetComponent<Renderer>();
		if (probe == null)
		{
			probe = gameObject.AddComponent<MeshRenderer>();
		}
	}

	public void MoveTo(Vector3 position)
	{
		transform.position = position;
	}

	/// <summary>
	/// True when a camera has the probe in view.
	/// </summary>
	public bool IsVisible()
	{
		return probe.isVisible;
	}
}
