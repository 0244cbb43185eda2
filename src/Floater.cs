/*
 * Eases the object to the ocean's height plus an offset and levels its tilt, then bobs it on a
 * sine wave each frame. Init must run first, from Start when autoInit is set. A rigidbody is kept
 * kinematic while floating and released on destroy, which also cancels tweens.
 */
using UnityEngine;
using dalreno;

public class Floater : MonoBehaviour{
	public float amplitude = 0.15f;
	public float speed = 4f;
	public float transitionSpeed = 3f;
	public float offset;
	public bool autoInit;

	float waterLevel;
	Vector3 tempPos = Vector3.zero;
	Rigidbody rigid;
	bool animate;

	void Start(){
		if(autoInit)
			Init(offset);
	}

	public void Init(float offset){
		waterLevel = Singleton<QualityManager>.Instance.ocean.transform.localPosition.y;

		rigid = GetComponent<Rigidbody>();
		if(rigid != null){
			rigid.isKinematic = true;	
		}

		animate = false;
		this.offset = offset;
		tempPos = transform.position;
		tempPos.y = waterLevel+offset;

		LeanTween.move(gameObject, tempPos, transitionSpeed).setOnComplete(()=>{
			StartFloat();
		});
		// Only yaw is kept, so pitch and roll tween to zero.
		var rot =  new Vector3(0,transform.rotation.eulerAngles.y,0);
		LeanTween.rotate(gameObject, rot, transitionSpeed);
	}

	void StartFloat(){
		animate = true;
	}

	// Update is called once per frame
	void Update () {	
		if(animate){
			// With amplitude 0.15 and speed 4, height swings 0.15 either side of waterLevel+offset
			// every 2π/4 ≈ 1.57 seconds.
			tempPos.y = waterLevel + offset + amplitude * Mathf.Sin(speed * Time.time);
			transform.position = tempPos;
		}
	}

	void OnDestroy(){
		if(rigid != null){
			rigid.isKinematic = false;
		}
		LeanTween.cancel(gameObject);
	}
}
