/*
 * Base behaviour for a consumable effect. TakeDrug triggers any UseItem on the object and a 3D
 * sound, then TakeRoutine starts the countdown. After the sound delay plus one second, it fades
 * the screen white, starts the visual effect and fades back. TimerRoutine counts timeRemaining
 * down once per second and then calls WearOff, which cancels any pending take sequence and runs
 * the mirrored fade that stops the effect. Subclasses set timeRemaining and their gameplay changes
 * before calling base.TakeDrug, and override StartFX and StopFX for the visuals.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class Drug : MonoBehaviour 
{
	public float wearOffTime = 15f;
	public float timeRemaining;
	public string soundFX;
	public float soundDelay = 1f;
	public bool whiteFade = false;

    /// <summary>
    /// Set as soon as the take sequence begins rather than after the fade, so a repeat dose only
    /// refreshes the timer and does not fade or start the effect twice; StopFX clears it.
    /// </summary>
    private bool fxActive = false;
	public UseItem useItem;

	public virtual void TakeDrug(int quantity, NPC npc)
    {
        if (useItem == null) useItem = GetComponent<UseItem>();
        if(useItem != null) useItem.UseOnce(npc);

        if (!string.IsNullOrEmpty(soundFX)) MasterAudio.PlaySound3DAtTransformAndForget(soundFX, npc.transform, 1, null, soundDelay);
		StartCoroutine("TakeRoutine");
	}

	private IEnumerator TakeRoutine()
    {
	    // The timer starts only if a subclass has already put time on the clock, which is why the
	    // overrides set timeRemaining before calling this base method.
	    if (timeRemaining > 0) StartTimer();
		yield return new WaitForSeconds(soundDelay + 1f);
		if(!fxActive)
		{
			var cg = UI.Instance.hudUI.whiteCG;
			float time = 0;
			fxActive = true;
			
			if (whiteFade)
            {
				cg.gameObject.SetActive(true);
				while (time < 0.5f)
                {
					cg.alpha = Mathf.Lerp(0, 1, time / 0.5f);
					time += Time.deltaTime;
					yield return null;
				}
			}

            // At quality level 0 the visual effect is skipped, though fxActive stays set.
            if (QualityManager.Instance.CurrentQuality.qualityLevel != 0)
			    StartFX();
			
			time = 0;
            if (whiteFade)
            {
                while (time < 0.5f)
                {
                    cg.alpha = Mathf.Lerp(1, 0, time / 0.5f);
                    time += Time.deltaTime;
                    yield return null;
                }
                cg.gameObject.SetActive(false);
            }
        }
	}

	private IEnumerator WearRoutine()
    {
		var cg = UI.Instance.hudUI.whiteCG;
		float time = 0;

		if (whiteFade)
        {
			cg.gameObject.SetActive(true);
			while (time < 0.5f)
            {
				cg.alpha = Mathf.Lerp(0, 1, time / 0.5f);
				time += Time.deltaTime;
				yield return null;
			}
		}

        if (QualityManager.Instance.CurrentQuality.qualityLevel != 0)
		    StopFX();
		
		time = 0;
		if (whiteFade)
        {
			while (time < 0.5f)
            {
				cg.alpha = Mathf.Lerp(1, 0, time / 0.5f);
				time += Time.deltaTime;
				yield return null;
			}
			cg.gameObject.SetActive(false);
		}
	}

	private void StartTimer()
    {
		// Stopping first keeps a single countdown running when a new dose arrives; the string form
		// is needed because these coroutines are started by name.
		StopCoroutine("TimerRoutine");
		StartCoroutine("TimerRoutine");
	}

	public virtual void WearOff()
    {
		StopCoroutine("TimerRoutine");
		timeRemaining = 0;
		StopCoroutine("TakeRoutine");
		StartCoroutine("WearRoutine");
	}

	public virtual void StartFX()
    {
		fxActive = true;
	}

	public virtual void StopFX()
    {
		fxActive = false;
	}

	private IEnumerator TimerRoutine()
    {
		// Counts whole seconds: with wearOffTime 15 and quantity 2 the loop runs 30 times, about
		// 30 seconds, and a remainder such as 2.5 still takes three ticks.
		while (timeRemaining > 0)
        {
			timeRemaining--;
			yield return new WaitForSeconds(1);
		}
		WearOff();
	}
}
