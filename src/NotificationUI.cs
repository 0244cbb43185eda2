/*
 * Queues title and description pairs and shows them one at a time on a CanvasGroup, using
 * LeanTween to fade each in, hold it, then fade it out, and deactivates the object once the queue
 * is empty. ShowNotification enqueues a pair and starts ShowRoutine, or defers the start through
 * queueRoutine while the object is inactive. OnEnable picks up either a deferred start or a show
 * that deactivation interrupted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NotificationUI : MonoBehaviour
{
	public CanvasGroup cg;
	public Text title;
	public Text desc;

	/// <summary>
	/// This stays true when the object is deactivated mid-show, because the coroutine stops before
	/// it can reset the flag, and OnEnable relies on that to resume.
	/// </summary>
	bool coroutineRunning;
	bool queueRoutine;

	public float fadeTime = 0.5f;
	public float showTime = 5f;

	Queue<string[]> messageQueue = new Queue<string[]>();

	void Awake()
	{
		cg = GetComponent<CanvasGroup>();
	}

	void OnEnable()
	{
		if (coroutineRunning)
		{
			queueRoutine = false;
			StartCoroutine("ResumeRoutine");
		}
		else if (queueRoutine)
		{
			queueRoutine = false;
			StartCoroutine("ShowRoutine");
		}
	}

	public void ShowNotification(string titleText, string descText)
	{
		gameObject.SetActive(true);
		if (titleText == null)
		{
			titleText = string.Empty;
		}
		if (descText == null)
		{
			descText = string.Empty;
		}
		messageQueue.Enqueue(new string[] { titleText, descText });
		// SetActive(true) still leaves the object inactive in the hierarchy when a parent is
		// inactive, so the start waits for OnEnable.
		if (!gameObject.activeInHierarchy)
		{
			queueRoutine = true;
		}
		else if (!coroutineRunning)
		{
			StartCoroutine("ShowRoutine");
		}
	}

	IEnumerator ShowRoutine()
	{
		coroutineRunning = true;
		while (messageQueue.Count > 0)
		{
			string[] data = messageQueue.Dequeue();

			if (data[0].Length == 0)
			{
				title.gameObject.SetActive(false);
			}
			else
			{
				title.gameObject.SetActive(true);
			}
			if (data[1].Length == 0)
			{
				desc.gameObject.SetActive(false);
			}
			else
			{
				desc.gameObject.SetActive(true);
			}

			title.text = data[0];
			desc.text = data[1];

			LeanTween.value(gameObject, 0f, 1f, fadeTime).setOnUpdate(SetAlpha);
			// With fadeTime 0.5 and showTime 5, each message takes 6 seconds.
			yield return new WaitForSeconds(fadeTime);
			yield return new WaitForSeconds(showTime);
			LeanTween.value(gameObject, 1f, 0f, fadeTime).setOnUpdate(SetAlpha);
			yield return new WaitForSeconds(fadeTime);
		}

		coroutineRunning = false;

		gameObject.SetActive(false);
	}

	IEnumerator ResumeRoutine()
	{
		LeanTween.value(gameObject, cg.alpha, 0f, fadeTime).setOnUpdate(SetAlpha);
		yield return new WaitForSeconds(fadeTime);
		StartCoroutine("ShowRoutine");
	}

	void SetAlpha(float value)
	{
		cg.alpha = value;
	}
}
