/*
 * Hides the panda's renderers while the inside-bus camera is on and shows them otherwise; the call
 * with false in Start makes them visible.
 */
using System.Collections.Generic;
using UnityEngine;

public class BusDrivingPanda : MonoBehaviour
{
    private List<Renderer> renderers;
    void Start()
    {
        renderers = new List<Renderer>(GetComponentsInChildren<Renderer>());
        BusInsideCamera.GetInstance().onToggleVisible += OnInsideCameraToggle;
        OnInsideCameraToggle(false);
    }

    void OnInsideCameraToggle(bool on)
    {
        renderers.ForEach((r) =>
        {
            r.enabled = !on;

        });
    }
}
