/*
 * Plays a pooled clip at the bus each time the bus has moved more than beamWidth while inside the
 * trigger, which repeats the sound as it crosses. OnTriggerStay sets busInside and LateUpdate
 * clears it, so Update sees it only in frames whose physics step reported the bus inside.
 */
using UnityEngine;


public class BridgeMarker : MonoBehaviour
{

    public float beamWidth = .5f;
    public float soundDistance = 50;
    private bool busInside;
    [SerializeField]
    private AudioPool pool;

    [SerializeField]
    private AudioClip audioClip;



    private Vector3 lastBusPosition;
    private Transform busTransform;

    void Start()
    {
        busTransform = Bus.GetInstance().GetTransform();

        renderer.enabled = false;
    }


    void OnTriggerEnter(Collider c)
    {
        if (c.transform != busTransform)
            return;
        lastBusPosition = busTransform.position;

    }

    void OnTriggerStay(Collider c)
    {
        if (c.transform != busTransform)
            return;
        busInside = true;
    }

    void LateUpdate()
    {
        busInside = false;
    }
    void Update()
    {
        if (!busInside)
            return;

        float len = Vector3.Distance(lastBusPosition, busTransform.position);
        Debug.Log("distance " + len.ToString("F4"));
        // With beamWidth 0.5, a move of 0.6 since the last mark plays one sound and moves the mark
        // to the bus.
        if (len > beamWidth)
        {
            Debug.Log("play " + len.ToString("F4"));
            AudioSource source = pool.GetSource(audioClip, soundDistance, AudioRolloffMode.Logarithmic);
            // When the pool gives no source, nothing plays, but the mark still moves.
            if (source != null)
            {
                source.transform.position = busTransform.position;
                source.Play();
            }
            lastBusPosition = busTransform.position;
        }

    }



}
