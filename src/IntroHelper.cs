using UnityEngine;

public class IntroHelper : MonoBehaviour {

	public GameObject npcManager;
	public CarManager carManager;
	public RG_GameCamera.CameraManager camMan;
	public GameObject introSequence;
	public bool introDisabled;
	public GameObject dlc;

	public int introShown;

	void Start()
	{
		# if UNITY_WEBGL
		introShown = 1;
		#else
		introShown = dalreno.Singleton<ASS>.Instance.GetInt("IntroShown", 0);
		#endif
		if(introShown == 0 && PlayerPrefs.GetInt("Setting_Quality", -1) > 0)
		{
			//show intro
			ShowIntro();	
		}
		else
		{
			//no intro, start the game
			ResumeGame();
		}
	}

	public void ShowIntro()
	{
		npcManager.SetActive(false);
		carManager.enabled = false;
		camMan.enabled = false;
		introSequence.SetActive(true);
	}

	public void ResumeGame()
	{
		dalreno.Singleton<UI>.Instance.fadeUI.Hide();
		camMan.enabled = true;
		npcManager.SetActive(true);
		carManager.enabled = true;
		dlc.SetActive(true);
		dalreno.Singleton<AudioManager>.Instance.PlayBGM();
		Destroy(introSequence.gameObject);

		Resources.UnloadUnusedAssets();
	}

	public void OnSave()
	{
		dalreno.Singleton<ASS>.Instance.SetInt("IntroShown",introShown);
	}
}
