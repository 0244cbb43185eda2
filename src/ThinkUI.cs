/*
 * Shows queued messages one at a time in quotes, fading a CanvasGroup in and out with LeanTween.
 * ShowMessage queues the text and starts ShowRoutine, or defers that to OnEnable while the object
 * is inactive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class ThinkUI : MonoBehaviour {
    public float fadeTime = 0.5f;
    public float showTime = 5;
    public CanvasGroup cg;
    public Text text;
    bool coroutineRunning;
    bool queueRoutine;
    Queue<string> messageQueue = new Queue<string>();

    void OnEnable() {

        // Deactivation stops coroutines and leaves coroutineRunning set, so ResumeRoutine fades
        // out from the current alpha and restarts the queue. The interrupted message was already
        // dequeued and is not shown again.
        if (coroutineRunning) {

            StartCoroutine("ResumeRoutine");
        }
        else if(queueRoutine) {

            queueRoutine = false;
            StartCoroutine("ShowRoutine");
        }
    }

    public void ShowMessage(string message) {

        messageQueue.Enqueue(message);

        if (!gameObject.activeInHierarchy) {

            queueRoutine = true;
        }
        else if (!coroutineRunning) {

            StartCoroutine("ShowRoutine");
        }
    }

    IEnumerator ShowRoutine() {

        coroutineRunning = true;

        while (messageQueue.Count > 0) {

            string message = messageQueue.Dequeue();

            if (message.Length == 0) {

                text.text = string.Empty;
            }
            else {

                text.text = "\"" + message + "\"";
            }

            LeanTween.value(gameObject, 0, 1, fadeTime).setOnUpdate(SetAlpha);
            yield return new WaitForSeconds(fadeTime);
            // Hold time grows by 0.1 seconds per character: with showTime 5, a 20-character
            // message stays 7 seconds after fading in.
            yield return new WaitForSeconds(showTime + message.Length * 0.1f);
            LeanTween.value(gameObject, 1, 0, fadeTime).setOnUpdate(SetAlpha);
            yield return new WaitForSeconds(fadeTime);
        }

        coroutineRunning = false;
    }

    IEnumerator ResumeRoutine() {

        LeanTween.value(gameObject, cg.alpha, 0, fadeTime).setOnUpdate(SetAlpha);
        yield return new WaitForSeconds(fadeTime);
        StartCoroutine("ShowRoutine");
    }

    void SetAlpha(float value) {

        cg.alpha = value;
    }
}
