/*
 * Plays a scripted intro, then hands control back to gameplay. Part 1 starts from Start: it places
 * the NPC at the player spot, knocks it down and turns off player input. Each later part fades the
 * canvas group overlay in, cuts to a camera path while the screen is covered, fades out and shows
 * a timed subtitle. StartPart2 to StartPart4, WakeUp, FadeMusic and ShowLogo are not called inside
 * this class. EndIntro restores traffic, NPCs, HUD, camera and controls, records the intro as
 * shown, and destroys this object.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class IntroSequence : MonoBehaviour {

	public IntroHelper helper;
	public NPCPlayer npc;

	public Transform playerTransform;
	public Transform playerPos;

	public RG_GameCamera.CameraManager camMan;

	public GameObject npcManager;
	public CarManager carManager;

	public CameraPathAnimator[] paths;

	public CanvasGroup cg;
	public Text subtitle;

	public GameObject logo;

	/// <summary>
	/// Playlist volume captured in Part1; ShowLogo and EndIntro set volumes relative to it, so
	/// Part1 must run first.
	/// </summary>
	float mastervolume;

	void Awake()
	{
		// Done in Awake so traffic and NPCs are already off before any Start runs during the
		// intro.
		carManager.enabled = false;
		npcManager.SetActive(false);
	}

	void Start()
	{
		dalreno.Singleton<UI>.Instance.hudUI.Show(false);

		subtitle.enabled = false;
		StartPart1();
	}

	/// <summary>
	/// Tween callback: alpha 1 shows the overlay fully and 0 hides it.
	/// </summary>
	void Alpha(float value)
	{
		cg.alpha = value;
	}

	#region Part 1

	void StartPart1()
	{
		// The 1.5 s fade-out runs alongside the Part1 coroutine, not before it.
		LeanTween.value(gameObject, 1, 0, 1.5f).setOnUpdate(Alpha);
		StartCoroutine("Part1");
	}

	IEnumerator Part1()
	{
		MasterAudio.ChangePlaylistByName("Intro",false);
		MasterAudio.TriggerPlaylistClip("IntroStart");
		mastervolume = PlaylistController.InstanceByName("PlaylistController",true).PlaylistVolume;

		npc.transform.position = playerPos.position;
		npc.transform.rotation = playerPos.rotation;

		// Out stays true, keeping the NPC down until WakeUp clears it.
		npc.anim.SetBool("Out", true);
		npc.anim.SetTrigger("KnockDown");

		dalreno.Singleton<Manager>.Instance.stoner.EnableController(false);

		yield return new WaitForSeconds(1);

		subtitle.enabled = true;
		yield return new WaitForSeconds(5);
		subtitle.enabled = false;
	}

	#endregion

	#region Part 2

	void StartPart2()
	{
		// ContinuePart2 runs only once the overlay fully covers the screen, so the cut to paths[1]
		// is hidden. Parts 3 and 4 repeat this with paths[2] and paths[3].
		LeanTween.value(gameObject, 0, 1, 1f).setOnUpdate(Alpha).setOnComplete(ContinuePart2);
	}

	void ContinuePart2()
	{
		paths[1].Play();
		LeanTween.value(gameObject, 1, 0, 0.5f).setOnUpdate(Alpha);
		StartCoroutine("Part2");
	}

	IEnumerator Part2()
	{
		subtitle.text = "A FABRIKAM STUDIO PRODUCTION";
		// The subtitle appears 1 s after the cut and stays for 6 s.
		yield return new WaitForSeconds(1);
		subtitle.enabled = true;
		yield return new WaitForSeconds(6);
		subtitle.enabled = false;
	}

	#endregion

	#region Part 3

	void StartPart3()
	{
		LeanTween.value(gameObject, 0, 1, 1f).setOnUpdate(Alpha).setOnComplete(ContinuePart3);
	}

	void ContinuePart3()
	{
		paths[2].Play();
		LeanTween.value(gameObject, 1, 0, 0.5f).setOnUpdate(Alpha);
		StartCoroutine("Part3");
	}

	IEnumerator Part3()
	{
		subtitle.text = "IN ASSOCIATION WITH";
		yield return new WaitForSeconds(1);
		subtitle.enabled = true;
		yield return new WaitForSeconds(6);
		subtitle.enabled = false;
	}

	#endregion

	#region Part 4

	void StartPart4()
	{
		LeanTween.value(gameObject, 0, 1, 1f).setOnUpdate(Alpha).setOnComplete(ContinuePart4);
	}

	void ContinuePart4()
	{
		paths[3].Play();
		LeanTween.value(gameObject, 1, 0, 0.5f).setOnUpdate(Alpha);
		StartCoroutine("Part4");
	}

	IEnumerator Part4()
	{
		subtitle.text = "CONTOSO PARTNERS";
		yield return new WaitForSeconds(1);
		subtitle.enabled = true;
		yield return new WaitForSeconds(6);
		subtitle.enabled = false;
	}	

	#endregion

	void WakeUp()
	{
		npc.anim.SetBool("Out", false);
	}

	void FadeMusic()
	{
		MasterAudio.FadePlaylistToVolume(0, 0.5f);
		MasterAudio.PlaySound("cough",1,null,0.5f);
	}

	public void ShowLogo()
	{
		// Jumps at once to the captured volume plus 0.3, for example 0.5 to 0.8, undoing
		// FadeMusic's fade to 0.
		MasterAudio.FadePlaylistToVolume(mastervolume + 0.3f,0);
		MasterAudio.ChangePlaylistByName("Intro",false);
		MasterAudio.TriggerPlaylistClip("IntroEnd");
		LeanTween.scale(logo, Vector3.one, 0.5f);
		StartCoroutine("EndIntro");
	}
	 
	IEnumerator EndIntro()
	{
		// Timing: 4 s on the logo, then fade UI, 3 s, overlay in over 1 s, 1.5 s more, then
		// gameplay is restored under cover.
		yield return new WaitForSeconds(4);

		dalreno.Singleton<UI>.Instance.fadeUI.Show();
		yield return new WaitForSeconds(3);
		LeanTween.value(gameObject, 0, 1, 1).setOnUpdate(Alpha);
		yield return new WaitForSeconds(1.5f);

		carManager.enabled = true;
		npcManager.SetActive(true);
		dalreno.Singleton<UI>.Instance.hudUI.Show(true);
		camMan.enabled = true;
		dalreno.Singleton<Manager>.Instance.stoner.EnableController(true);
		// Saving the flag makes IntroHelper.Start skip the intro on the next run.
		helper.introShown = 1;
		helper.OnSave();
		yield return new WaitForSeconds(2);
		MasterAudio.FadePlaylistToVolume(0, 1);
		yield return new WaitForSeconds(1);
		logo.SetActive(false);
		yield return new WaitForSeconds(0.3f);
		cg.alpha = 0;
		dalreno.Singleton<UI>.Instance.fadeUI.Hide();
		npc.Health = 5;

		yield return new WaitForSeconds(1);
		helper.dlc.SetActive(true);
		dalreno.Singleton<AudioManager>.Instance.PlayBGM();
		MasterAudio.FadePlaylistToVolume(mastervolume, 2);

		dalreno.Singleton<UI>.Instance.ShowThought(string.Empty);
		dalreno.Singleton<UI>.Instance.ShowThought("what the hell happened here?");
		dalreno.Singleton<UI>.Instance.ShowThought("I wonder if that pothead knows what's up...");
		Destroy(gameObject);
	}
}
