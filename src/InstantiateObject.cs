using UnityEngine;

public class InstantiateObject : MonoBehaviour {
	public GameObject go;
	public int counts;
	// Use this for initialization
	void Start () {
		// Zero or negative counts spawns nothing; all copies share this position, unrotated.
		for(int i=0;i<counts;i++){
			Instantiate(go,transform.position,Quaternion.identity);
		}
	}
	
	// Update is called once per frame
	void Update () {

	}	
}
