/*
 * Grows a UI element as a square from zero to max_height, looping six times via LeanTween, and
 * keeps the tween descriptor so pause and resume can control it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class BoxDrawer : MonoBehaviour
{
    private RectTransform rect;

    private LTDescr tweenDescr;

    public float max_height = 1080;

    private void Awake()
    {
        rect = GetComponent<RectTransform>();
    }

    public void startTween(float time, System.Action onTweenComplete)
    {
            // Clamp looping restarts each cycle from zero, and onTweenComplete runs once after all
            // six passes.
            tweenDescr = LeanTween.value(gameObject, 0, max_height, time).setLoopClamp().setLoopCount(6).setOnUpdate(onTweenUpdate).setOnComplete(onTweenComplete);
    }

    public void resume()
    {
        // tweenDescr stays null until startTween runs.
        if(tweenDescr != null)
            tweenDescr.resume();
    }

    void onTweenUpdate(float size)
    {
        rect.sizeDelta = new Vector2(size, size);
    }

    public void pause()
    {
        if(tweenDescr != null)
            tweenDescr.pause();
    }
}
