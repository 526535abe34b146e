/*
 * Tracks whether the bus is inside a tunnel using trigger markers that share a static list of
 * markers the bus is touching. onTunnelEnter fires when the bus touches a marker while the list is
 * empty, and onTunnelExit fires when leaving a marker empties it. A marker counts a touch only
 * while its patch is active, and only once per activation.
 */
using UnityEngine;
using System.Collections.Generic;

public class TunnelMarker : MonoBehaviour 
{
	public delegate void OnTunnelEnter(TunnelMarker marker);
	public static event OnTunnelEnter onTunnelEnter;
	
	public delegate void OnTunnelExit(TunnelMarker marker);
	public static event OnTunnelExit onTunnelExit;
	
	bool busInside = false;
	
	
	static List<TunnelMarker> touchingMarkers;
	
	bool allowTouch = false;
	
	[SerializeField]
	Patch patch;
	
	Transform busTransform;
	
	void Awake()
	{
		touchingMarkers = new List<TunnelMarker>();
	}
	
	void Start()
	{	
		busTransform = Bus.GetInstance().GetTransform();
		renderer.enabled = false;
		
		patch.onActiveChange += OnPatchActiveChange;
	}
	
	void OnPatchActiveChange (Patch patch, bool active)
	{
		allowTouch = active;
	}
	
	void OnTriggerEnter (Collider c) {
		
		if (!allowTouch)
		{
			return;
		}
		
		if (c.transform != busTransform)
		{
			return;
		}
		
		// Cleared until the patch is activated again, so the same marker is not added to the list
		// twice.
		allowTouch = false;
		
		if (touchingMarkers.Count == 0)
		{
			if (onTunnelEnter != null)
			{
				onTunnelEnter(this);
			}
		}
		
		touchingMarkers.Add(this);
	}
	
	public static bool IsBusInTunnel()
	{
		return touchingMarkers.Count > 0;
	}
	
	void OnTriggerExit (Collider c) {
		
		if (c.transform != busTransform)
		{
			return;
		}
		
		// The exit handler does not check allowTouch, so leaving any marker removes it and can end
		// the tunnel.
		touchingMarkers.Remove(this);
		
		if (touchingMarkers.Count == 0)
		{
			if (onTunnelExit != null)
			{
				onTunnelExit(this);
			}
		}
	}
}
