/*
 * Moves this object to follow the first touch, or the mouse in the editor, from a touch on it
 * until that finger is released anywhere. StartDragging records the offset from the input point to
 * the object and, for perspective cameras, the object's screen position in screen. Update then
 * projects the input at that depth each frame, adds the offset, optionally clamps the result into
 * the camera view and keeps the object's own z. Each stage is sent as OnDragStart, OnDrag or
 * OnDragEnd to the registered listener objects and then to this object.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UnityInputDetectorBehaviour))]
public class Drag : MonoBehaviour {
	private bool dragging;
	private Vector3 offset;
	public Camera overrideCamera;
	List<GameObject> listeners;
	public bool useOffset = true;
	public bool offscreenPrevention = true;
	/// <summary>
	/// Screen position of the object taken when a drag starts under a perspective camera, or set
	/// through SetScreen; its z is the depth Update uses to turn the input back into a world point,
	/// and orthographic starts leave it unchanged.
	/// </summary>
	Vector3 screen;
	
	void Awake()
	{
		listeners = new List<GameObject>();
	}
	
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (dragging) {	
			
			Vector3 inputPos = GetInputPosition();
			Camera camera = GetCamera();
			Vector3 hitPointWorld = camera.ScreenToWorldPoint(new Vector3(inputPos.x, inputPos.y, screen.z));

			hitPointWorld.z = 0f;
			Vector3 newPos = transform.position;
			
			newPos.x = hitPointWorld.x;
			newPos.y = hitPointWorld.y;
			
			if (useOffset)
			{
				newPos += offset;
			}
			if (offscreenPrevention)
			{
				// Clamping in viewport space keeps the position inside the view, e.g. a viewport x
				// of 1.2 becomes 1, the right edge.
				Vector3 viewPos = camera.WorldToViewportPoint(newPos);
				viewPos.x = Mathf.Clamp(viewPos.x, 0f, 1f);
				viewPos.y = Mathf.Clamp(viewPos.y, 0f, 1f);
				newPos = camera.ViewportToWorldPoint(viewPos);
			}
			// The object's own z is restored after the viewport round trip, so dragging only
			// changes x and y.
			newPos.z = transform.position.z;
			transform.position = newPos;
			Dispatch("OnDrag");
		}
	}
	
	void OnEnable()
	{
		// Re-enabling ends any drag in progress, and OnDragEnd is sent only if one was running.
		StopDragging();
	}
	
	void OnTouch (UnityInputDetectorTouch touch)
	{
		
		if (enabled && touch.fingerId == 0)
		{
			StartDragging();
		}
		
	}
	
	public void OverrideDragOffset(Vector3 _offset)
	{
		offset = _offset;
	}
	
	Vector3 GetInputPosition()
	{
		if (Application.isEditor)
		{
			return Input.mousePosition;
		}
		else
		{
			// In a build the position comes from the first active touch.
			return Input.touches[0].position;
		}
	}
	
	void OnTouchReleaseAnywhere (UnityInputDetectorTouch touch)
	{
		if (touch.fingerId == 0)
		{
			StopDragging();
		}
	}
	
	Camera GetCamera()
	{
		return overrideCamera != null ? overrideCamera : Camera.mainCamera;
	}
	
	public void StartDragging()
	{
		Vector3 hitPointWorld = new Vector3();
		Vector3 inputPos = GetInputPosition();
		Camera camera = GetCamera();
				
		
		if (camera.isOrthoGraphic)
		{
			hitPointWorld = camera.ScreenToWorldPoint(inputPos);
		}
		else
		{
			screen = camera.WorldToScreenPoint(transform.position);
			
			//Find the point in world-space of the screen-space touch position, note we use the current transform position for the z.
			hitPointWorld = camera.ScreenToWorldPoint(new Vector3(inputPos.x, inputPos.y, screen.z));
		}
		
		hitPointWorld.z = transform.position.z;
		
		//Get the offset from the touch-point to the lerp position. This will enable us to keep the same offset while dragging.
		offset = transform.position - (hitPointWorld);
		
		dragging = true;
		Debug.Log("dispatching OnDragStart");
		Dispatch("OnDragStart");
	}
	
	public void StopDragging()
	{
		if (dragging)
		{
			dragging = false;
			
			Dispatch("OnDragEnd");
		}
	}
	
	public void AddEventListener(GameObject go)
	{
		listeners.Add (go);
	}
	
	public void RemoveEventListener(GameObject go)
	{
		listeners.Remove (go);
	}
	
	private void Dispatch(string message)
	{
		// Walking from the end lets destroyed listeners be removed in place without skipping the
		// entry after them.
		for (int i = listeners.Count-1; i >= 0; i--)
		{
			GameObject go = listeners[i];
			if (go)
			{
				go.SendMessage(message, this, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				listeners.RemoveAt(i);
			}
		}
		// The dragged object itself also receives every stage message, after the listeners.
		gameObject.SendMessage(message, this, SendMessageOptions.DontRequireReceiver);
	}
	
	public void SetScreen(Vector3 screenPoint)
	{
		screen = screenPoint;
	}
}
