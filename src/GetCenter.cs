using UnityEngine;

/// <summary>
/// Attach this script to an object to get its bounds and center.
/// </summary>
public class GetCenter : MonoBehaviour {

	void Start () 
    {
	    print("Center " + GetObjectCenter(gameObject));
        print("Bounds " + GetObjectBounds(gameObject));
	}

	/// <summary>
	/// Renderer bounds take priority over collider bounds. Returns the object's position when it
	/// has neither.
	/// </summary>
	Vector3 GetObjectCenter (GameObject go) 
	{
	    Renderer renderer;
	    Collider collider;        
		
	    if ((renderer = go.GetComponent<Renderer>()) != null) 
	    {
	        return renderer.bounds.center;
	    } 
        else if ((collider = go.GetComponent<Collider>()) != null) 
        {
			return collider.bounds.center;
		} 
        else 
        {
			return go.transform.position;
		}
	}

    Vector3 GetObjectBounds(GameObject go)
    {
        Renderer renderer;
        Collider collider;

        if ((renderer = go.GetComponent<Renderer>()) != null)
        {
            // Extents are half the size: a 2 x 4 x 6 box gives (1, 2, 3).
            return renderer.bounds.extents;
        }
        else if ((collider = go.GetComponent<Collider>()) != null)
        {
            return collider.bounds.extents;
        }
        else
        {
            return Vector3.zero;
        }
    }


}
