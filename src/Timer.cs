/*
 * Coroutine helpers that run a callback after a delay; each returns an IEnumerator for a
 * MonoBehaviour to pass to StartCoroutine.
 */
using System;
using System.Collections;
using UnityEngine;

public class Timer
{
    public static IEnumerator Start(float duration, Action callback)
    {
        return Start(duration, false, callback);
    }

    public static IEnumerator Start(float duration, bool repeat, Action callback)
    {
        do
        {
            // WaitForSeconds uses scaled time; with repeat set, the loop never ends.
            yield return new WaitForSeconds(duration);
            if (callback != null)
            {
                callback();
            }
        }
        while (repeat);
    }

    public static IEnumerator StartRealtime(float time, Action callback)
    {
        // Polls real time every frame, so Time.timeScale does not stretch the wait.
        float start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < start + time)
        {
            yield return null;
        }
        
        if (callback != null)
        {
            callback();
        }
    }

    public static IEnumerator NextFrame(Action callback)
    {
        yield return new WaitForEndOfFrame();
        if (callback != null)
        {
            callback();
        }
    }
}
