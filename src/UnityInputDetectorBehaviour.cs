/*
 * Turns mouse and touch input into SendMessage touch events for GameObjects carrying this
 * component. All instances share static state: the first detector to update in a frame processes
 * every input point for all of them, and LateUpdate clears the guard flag. Each point is raycast
 * through the cameras, highest depth first. The detector owning the hit collider and its listeners
 * get a direct event such as OnTouch or OnTouchRelease, then listeners of every detector get the
 * matching Anywhere broadcast. Static camera and mask settings decide which colliders a ray can
 * reach.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Payload handed to every touch message receiver. source and worldPosition are set when a detector
/// is hit; the "Anywhere" broadcasts that follow carry the same touch (receivers such as BusNitro
/// tell a touch on another detector by its source), and leave both at their defaults on a miss.
/// </summary>
public class UnityInputDetectorTouch
{
	public int fingerId;
	public Vector2 position;
	public UnityInputDetectorBehaviour source;
	public Vector3 worldPosition;
}

public class UnityInputDetectorBehaviour : MonoBehaviour 
{
	/// <summary>
	/// When set, moves over this detector are sent as OnTouchMove and its listeners get
	/// OnTouchMoveAnywhere; if no instance sets it, moving points are dropped before any raycast.
	/// </summary>
	public bool detectMove;

    /// <summary>
    /// When true, the nearest hit that carries a detector is used and other colliders are looked
    /// through; when false, the nearest collider of any kind wins even without a detector.
    /// </summary>
    public static bool considerOnlyColliderWithScriptAttached = false;

    /// <summary>
    /// Set by whichever instance updates first each frame and cleared in LateUpdate, so input is
    /// processed once per frame however many detectors exist.
    /// </summary>
    static bool processed = false;
    static List<UnityInputDetectorBehaviour> instances = new List<UnityInputDetectorBehaviour>();
    /// <summary>
    /// Maps each detector to the GameObjects that receive its messages: its own GameObject first,
    /// then any added through addExternalListener.
    /// </summary>
    static Dictionary<UnityInputDetectorBehaviour, List<GameObject>> lookup = new Dictionary<UnityInputDetectorBehaviour, List<GameObject>>();
    static Vector3 lastMousePosition;
    /// <summary>
    /// These two track mouse button 0 across frames to derive Moved and Stationary phases.
    /// </summary>
    static bool mouseDown = false;

    /// <summary>
    /// Detector hit by the last press, compared on release to decide OnTouchAndRelease.
    /// </summary>
    static UnityInputDetectorBehaviour lastTouchedDetector = null;

    /// <summary>
    /// -1 means each camera's own cullingMask is used; any other value is the layer mask for every
    /// camera.
    /// </summary>
    public static int mask = -1;

    //reference that one by declaring it in script on camera in-game that is getting input from this.
    static List<Camera> exclusiveCameras;

    void Awake()
    {
        // The list is created by the first detector to wake, so the static camera methods below
        // need at least one detector to have run Awake.
        if(exclusiveCameras == null)
        {
            exclusiveCameras = new List<Camera>();
        }

        instances.Add(this);
        lookup[this] = new List<GameObject>();
        lookup[this].Add(this.gameObject);
    }

    //call from camera that should receive input
    public static void SetExclusiveCamera(Camera camera)
    {
        // A null camera leaves the list empty, which returns raycasting to every camera in the
        // scene.
        exclusiveCameras.Clear();
        if(camera != null)
        {
            exclusiveCameras.Add(camera);
        }
    }

    //call from camera that should receive input
    public static void AddExclusiveCamera(Camera camera)
    {
        exclusiveCameras.Add(camera);
    }

    //call from camera that should no longer receive input
    public static void RemoveExclusiveCamera(Camera camera)
    {
        // List.Remove drops only the first copy, so a camera added twice stays exclusive until
        // removed twice.
        exclusiveCameras.Remove(camera);
    }

    void OnDisable()
    {
        // Disabling any detector resets the shared mouse state, so while the button stays held
        // only its release is reported.
        mouseDown = false;
        lastMousePosition = new Vector3();
    }

	void Update() 
	{
        if(processed)
            return;
        processed = true;

        bool isMouseEvent = false;
        TouchPhase mousePhase = TouchPhase.Began;
        // Mouse emulation runs on every platform except iOS and Android players, with button 0
        // reported as finger 0.
        if(Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
        {
            if (Input.GetMouseButtonDown(0))
            {
                isMouseEvent = true;
                mouseDown = true;
                lastMousePosition = Input.mousePosition;
                mousePhase = TouchPhase.Began;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                isMouseEvent = true;
                mouseDown = false;
                mousePhase = TouchPhase.Ended;
            }
            else if (mouseDown)
            {
                isMouseEvent = true;
                // While held, a changed position gives Moved and becomes the new reference; an
                // unchanged one gives Stationary, which processTouchAt ignores.
                if (Input.mousePosition != lastMousePosition) {
                    lastMousePosition = Input.mousePosition;
                    mousePhase = TouchPhase.Moved;
                } else {
                    mousePhase = TouchPhase.Stationary;
                }
            }
        }

        foreach (Touch touch in Input.touches)
        {
            processTouchAt(touch.position, touch.phase, touch.fingerId);
        }

        if(isMouseEvent)
        {
            processTouchAt(Input.mousePosition, mousePhase, 0);
        }
	}

    /// <summary>
    /// Descending depth, so the camera drawn on top is tried first: depths 0, 5, -1 are tried as 5,
    /// 0, -1.
    /// </summary>
    int SortCamera(Camera a, Camera b)
    {
        if(a.depth > b.depth)
        {
            return -1;
        }
        else if(a.depth == b.depth)
        {
            return 0;
        }
        else
        {
            return 1;
        }
    }

    /// <summary>
    /// Ascending distance, so the nearest hit comes first.
    /// </summary>
    int SortHits(RaycastHit a, RaycastHit b)
    {
        if(a.distance < b.distance)
        {
            return -1;
        }
        else if(a.distance == b.distance)
        {
            return 0;
        }
        else
        {
            return 1;
        }
    }

    bool RayCastCameras(Vector3 position, out RaycastHit info)
    {
        RaycastHit hit;
        Ray ray;

        List<Camera> cameras;
        if(exclusiveCameras != null && exclusiveCameras.Count > 0)
        {
            cameras = exclusiveCameras;
        }
        else
        {
            // Without exclusive cameras, every camera Unity finds is collected anew on each call.
            Camera[] cams = FindObjectsOfType(typeof(Camera)) as Camera[];
            cameras = new List<Camera>(cams);
        }

        // Sorting is in place, so with exclusive cameras the shared static list itself is
        // reordered.
        cameras.Sort(SortCamera);

        foreach(Camera camera in cameras)
        {
            // Disabled cameras are skipped, and the first camera with a qualifying hit ends the
            // search.
            if(camera.enabled)
            {
                ray = camera.ScreenPointToRay(position);
                Debug.DrawLine(ray.origin, ray.origin + ray.direction * 99999);

                int m = mask == -1? camera.cullingMask : mask;

                if(considerOnlyColliderWithScriptAttached)
                {
                    RaycastHit[] hits = Physics.RaycastAll(ray, float.MaxValue, m);
                    List<RaycastHit> _hits = new List<RaycastHit>(hits);

                    _hits.Sort(SortHits);
                    foreach(RaycastHit h in _hits)
                    {
                        UnityInputDetectorBehaviour u = h.collider.GetComponent<UnityInputDetectorBehaviour>();
                        if (u != null)
                        {
                            info = h;
                            return true;
                        }
                    }
                }
                else
                {
                    if(Physics.Raycast(ray, out hit, float.MaxValue, m))
                    {
                        info = hit;
                        return true;
                    }
                }
            }
        }

        // On no hit, info is an empty RaycastHit and the caller finds no detector.
        info = new RaycastHit();
        return false;
    }

    private void processTouchAt(Vector2 position, TouchPhase phase, int fingerId) 
    {
        // Stationary and Canceled points produce no message at all.
        if (phase == TouchPhase.Stationary) return;
        if (phase == TouchPhase.Canceled) return;

        bool releaseEvent    = phase == TouchPhase.Ended;
        bool pressEvent      = phase == TouchPhase.Began;

        bool checkForMoveEvent = false;
        for(int i=0; i<instances.Count; i++)
        {
            if(instances[i].detectMove) checkForMoveEvent = true;
        }

        if(!releaseEvent && !pressEvent && !checkForMoveEvent)
            return;

        RaycastHit hit = new RaycastHit();
        bool hasHit = RayCastCameras(position, out hit);

        UnityInputDetectorBehaviour detector = null;
        if(hasHit)
        {
            detector = hit.collider.GetComponent<UnityInputDetectorBehaviour>();
        }
        
        UnityInputDetectorTouch touch = new UnityInputDetectorTouch();
        string message = string.Empty;
        // Moves reach the hit detector only if it sets detectMove, while presses and releases
        // always do; the implicit bool test also rejects a destroyed component.
        if(detector != null && (detector.detectMove || releaseEvent || pressEvent))
        {
            if (detector && detector.enabled) 
            {
                bool triggerExtraSend = false;
                if(pressEvent)
                {
                    message = "OnTouch";
                    lastTouchedDetector = detector;
                }
                else if(releaseEvent)
                {
                    // OnTouchAndRelease fires only when the press and the release land on the same
                    // detector. Any release clears the pending press (below), even one that lands
                    // on nothing.
                    if(lastTouchedDetector == detector)
                    {
                        triggerExtraSend = true;
                    }
                    message = "OnTouchRelease";
                }
                else {
                    message = "OnTouchMove";
                }

                List<GameObject> targets = lookup[detector];

                touch.fingerId = fingerId;
                touch.position = position;
                touch.source = detector; 
                // hit.point is where the ray met the collider in world space.
                touch.worldPosition = hit.point;

                for(int i=0; i<targets.Count; i++)
                {
                    // A destroyed listener is skipped here and pruned by the broadcast below.
                    if(targets[i] == null)
                    {
                        continue;
                    }
                    targets[i].SendMessage(message, touch, SendMessageOptions.DontRequireReceiver);
                    if(triggerExtraSend)
                    {
                        targets[i].SendMessage("OnTouchAndRelease", touch, SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }
        if(releaseEvent)
        {
            lastTouchedDetector = null;
        }

        // All detectors with OnTouchAnywhere
        if(pressEvent || releaseEvent)
        {
            // Presses and releases are broadcast to every detector's listeners, whether or not
            // anything was hit.
            if(pressEvent)
            {
                message = "OnTouchAnywhere";
            }
            else
            {
                message = "OnTouchReleaseAnywhere";
            }

            for(int i=0; i<instances.Count; i++)
            {
                List<GameObject> targets = lookup[instances[i]];
                touch.fingerId = fingerId;
                touch.position = position;

                // Removing a null shifts later items left, so j and the bound c both drop by one:
                // [A, null, B] sends to A, removes the null, then sends to B at index 1.
                for(int c=targets.Count, j=0; j<c; j++)
                {
                    if(targets[j] == null)
                    {
                        targets.RemoveAt(j);
                        j--;
                        c--;
                        continue;
                    }
                    targets[j].SendMessage(message, touch, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
        else
        {
            touch.fingerId = fingerId;
            touch.position = position;

            message = "OnTouchMoveAnywhere";

            // Points reaching this branch are moves, broadcast only to listeners of detectors with
            // detectMove set.
            for(int i=0; i<instances.Count; i++)
            {
                if(instances[i].detectMove)
                {
                    List<GameObject> targets = lookup[instances[i]];
                    for(int c=targets.Count, j=0; j<c; j++)
                    {
                        if(targets[j] == null)
                        {
                            targets.RemoveAt(j);
                            j--;
                            c--;
                            continue;
                        }
                        targets[j].SendMessage(message, touch, SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }
    }

	void LateUpdate()
	{
		// Runs after every Update, so next frame's first Update processes input again.
		processed = false;
    }
    
    /// <summary>
    /// go then receives every message sent for this detector, including broadcasts; adding it twice
    /// delivers each message twice.
    /// </summary>
    public void addExternalListener(GameObject go)
    {
        lookup[this].Add(go);
    }

    public void removeExternalListener(GameObject go)
    {
        lookup[this].Remove(go);
    }

    /// <summary>
    /// Unregisters this detector so later events no longer reach its listeners.
    /// </summary>
    void OnDestroy()
    {
        instances.Remove(this);
        lookup.Remove(this);
    }
}
