/*
 * Ring of line renderers that draw bullet trails. Execute sets the two endpoints of the next line
 * and starts a coroutine that fades it out over 0.3 seconds and then hides it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TrailBuffer : Buffer
{
    private LineRenderer[] lineRenderers;

    public override void Initialize(GameObject prefab, int capacity)
    {
        base.Initialize(prefab, capacity);
        lineRenderers = new LineRenderer[capacity];
        for (var i = 0; i < capacity; i++)
        {
            lineRenderers[i] = buffer[i].GetComponent<LineRenderer>();
        }
    }

    public void Execute(Vector3 start, Vector3 end)
    {
        Increment();
        lineRenderers[index].SetPosition(0, start);
        lineRenderers[index].SetPosition(1, end);
        // Each call starts its own coroutine, so several trails can fade at the same time.
        StartCoroutine(TrailCoroutine());
    }

    public IEnumerator TrailCoroutine() 
    {
        // The renderer is captured now because index moves on with the next Execute while this
        // coroutine is still running.
        LineRenderer lineRenderer = lineRenderers[index];
        lineRenderer.gameObject.SetActive(true);

        float time = 0.3f;
        float endTime = Time.time + time;

        // One cached wait object is reused, so the fade updates once per physics step.
        WaitForFixedUpdate wait = new WaitForFixedUpdate();

        while (Time.time < endTime)
        {
            // remaining falls from 1 to 0 over the fade, so width grows from 0 to 0.75 while alpha
            // falls from 0.5 to 0; halfway through, width is 0.375 and alpha 0.25.
            float remaining = (endTime - Time.time) / time;
            float width = (1 - remaining) * 0.75f;
            lineRenderer.startWidth = width;
            lineRenderer.endWidth = width;
            lineRenderer.startColor = lineRenderer.endColor = new Color(0.5f, 0.5f, 0.5f, remaining * 0.5f);
            yield return wait;
        }

        lineRenderer.gameObject.SetActive(false);
    }
}
