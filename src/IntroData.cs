/*
 * Holds one intro's settings and drives its camera shot. IntroUI calls SetCamera after fading in;
 * the camera jumps to pos1 and tweens to pos2 over showTime. A second after the move ends, the
 * intro UI hides and game music resumes.
 */
using UnityEngine;
using dalreno;

public class IntroData : MonoBehaviour {
	public string title;
	public bool finishCurrentMission = false;
	public Transform pos1;
	public Transform pos2;
	public float showTime = 3f;
	GameObject cameraObject;
	void Start () {
		// Cached here, so SetCamera needs Start to have run first.
		cameraObject = Camera.main.gameObject;
	}

	void ShowIntro(){
		UI.Instance.introUI.Show (this);
	}

	public void SetCamera(){
		cameraObject.transform.position = pos1.position;
		cameraObject.transform.rotation = pos1.rotation;					
		// Estimated time lets both tweens advance even when Time.timeScale is zero.
		LeanTween.move (cameraObject, pos2.position, showTime).setOnComplete (HideIntroDelayed).setUseEstimatedTime(true);
		LeanTween.rotate (cameraObject, pos2.rotation.eulerAngles, showTime).setUseEstimatedTime(true);
		AudioManager.Instance.PlayTemp ("Intro", "IntroEnd");

	}

	public void FinishMission(){
		if(finishCurrentMission){
			MissionManager.Instance.SkipMission ();
		}
	}
	void HideIntroDelayed(){
        Invoke("HideIntro", 1f);
	}
	void HideIntro(){
		UI.Instance.introUI.Hide();
		AudioManager.Instance.ResumeGameMusic ();
	}

}
