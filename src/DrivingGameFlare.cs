/*
 * Detaches a lens flare from its parent and keeps it at the same world offset from that parent
 * every frame. Entering any tunnel turns the flare off and exiting any tunnel turns it on.
 */
using UnityEngine;


public class DrivingGameFlare : MonoBehaviour
{

    private Vector3 offset;

    private Transform ownTransform;
    private Transform target;
    private TunnelMarker enteredMarker;
    private LensFlare ownFlare;
    void Start()
    {
        ownFlare = GetComponent<LensFlare>();
        ownTransform = transform;
        target = ownTransform.parent;

        ownTransform.parent = null;
        // The offset is a world-space vector, so the flare follows the target's position but not
        // its rotation.
        offset = ownTransform.position - target.position;
        TunnelMarker.onTunnelEnter += OnTunnelEnter;
        TunnelMarker.onTunnelExit += OnTunnelExit;

    }


    void OnTunnelEnter(TunnelMarker marker)
    {
        ownFlare.enabled = false;
    }

    void OnTunnelExit(TunnelMarker marker)
    {
        ownFlare.enabled = true;
    }




    void Update()
    {
        ownTransform.position = target.position + offset;

    }

    void OnDestroy()
    {
        TunnelMarker.onTunnelEnter -= OnTunnelEnter;
        TunnelMarker.onTunnelExit -= OnTunnelExit;
    }
}
