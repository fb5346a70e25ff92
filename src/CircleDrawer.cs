/*
 * Draws a circle with a LineRenderer around the object's position. A LeanTween value started by
 * startTween drives the radius, and Update redraws every vertex each frame with the current
 * radius. pause and resume hold and continue the tween and also hide and show the object.
 */
using UnityEngine;
using System;

public class CircleDrawer : MonoBehaviour
{
    private float radius;
    private int size;
    private LineRenderer lineRenderer;
    private LTDescr tweenDescr;
    private float theta_scale = 0.01f;

    void Awake()
    {
        // 2π / 0.01 ≈ 628.3, which truncates to 628; with the increment on the next line the line
        // gets 629 vertices.
        float sizeValue = (2f * Mathf.PI) / theta_scale;
        size = (int)sizeValue;
        size++;
        lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.SetWidth(0.04f, 0.04f);
        lineRenderer.SetVertexCount(size);
        lineRenderer.SetColors(Color.blue, Color.blue);
    }

    public void startTween(float time, Action onTweenComplete)
    {
        // The radius climbs from 0 to 5 over `time` seconds; clamp looping restarts it from 0 on
        // each of the 6 loops before onTweenComplete runs.
        tweenDescr = LeanTween.value(gameObject, 0f, 5f, time)
            .setLoopClamp()
            .setLoopCount(6)
            .setOnUpdate((float value) =>
            {
                // Until startTween runs, radius stays 0, so every vertex sits on the object's
                // position.
                radius = value;
            })
            .setOnComplete(onTweenComplete);
    }

    public void resume()
    {
        if (tweenDescr != null)
        {
            tweenDescr.resume();
        }
        gameObject.SetActive(true);
    }

    void Update()
    {
        float theta = 0f;
        for (int i = 0; i < size; i++)
        {
            theta += (2f * Mathf.PI) * theta_scale;
            float x = radius * Mathf.Cos(theta);
            float y = radius * Mathf.Sin(theta);
            x += gameObject.transform.position.x;
            y += gameObject.transform.position.y;
            lineRenderer.SetPosition(i, new Vector3(x, y, 0f));
        }
    }

    public void pause()
    {
        if (tweenDescr != null)
        {
            tweenDescr.pause();
        }
        // Deactivating the object also stops Update, so the line is no longer redrawn while
        // paused.
        gameObject.SetActive(false);
    }
}
