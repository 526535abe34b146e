/*
 * In the editor, simulates touch input for testing. A cursor placed on this object's world
 * position moves with W, A, S and D, and Space presses it. Update moves the cursor and sets the
 * shared phase field each frame. SendToDetectors raycasts presses and releases from the main
 * camera and sends them as touch messages, and OnGUI marks the cursor with a small red square.
 * GetTouches merges the cursor, the mouse and device touches into one list of ProxyTouch records;
 * outside the editor it only copies Input.touches and Update does nothing.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// RequireComponent makes Unity add a detector to this GameObject, so the GetComponent call in
/// Start finds one.
/// </summary>
[RequireComponent(typeof(UnityInputDetectorBehaviour))]
public class TouchProxy : DispatchingMonoBehaviour
{
    /// <summary>
    /// Plain copy of one touch, so editor and device input are read through the same fields.
    /// </summary>
    public class ProxyTouch
    {
        public Vector3 position;
        public TouchPhase phase;
        public int fingerId;
    }

    private UnityInputDetectorBehaviour detector;
    private Vector3 lastPosition;
    private Texture2D texture;
    public float speed = 1f;
    /// <summary>
    /// Phase reported for the simulated touches; starts Ended so nothing reads as pressed before
    /// the first Space press.
    /// </summary>
    private TouchPhase phase = TouchPhase.Ended;

    void Start()
    {
        detector = GetComponent<UnityInputDetectorBehaviour>();
        transform.position = transform.position;
        transform.rotation = transform.rotation;

        // Red 4x4 marker drawn by OnGUI; Apply uploads the SetPixels data and must follow it.
        texture = new Texture2D(4, 4, TextureFormat.ARGB32, false);
        Color[] colors = new Color[16];
        for(int i=0; i<16; i++)
        {
            colors[i] = Color.red;
        }
        texture.SetPixels(colors);
        texture.Apply();
    }

    /// <summary>
    /// Each call builds a fresh touch with fingerId 1, the cursor's id in GetTouches; worldPosition
    /// stays at its default.
    /// </summary>
    private UnityInputDetectorTouch CreateTouch(Vector3 screenPosition)
    {
        UnityInputDetectorTouch touch = new UnityInputDetectorTouch();
        touch.fingerId = 1;
        touch.position = screenPosition;
        touch.source = detector;
        return touch;
    }

    public List<ProxyTouch> GetTouches()
    {
        Touch[] touches = Input.touches;
        List<ProxyTouch> result = new List<ProxyTouch>();
        ProxyTouch proxyTouch;

        // While button 0 is held, the mouse stands for finger 0 but reports the keyboard cursor's
        // phase field, not a phase of its own.
        if(Application.isEditor)
        {
            if(Input.GetMouseButton(0))
            {
                proxyTouch = new ProxyTouch();
                proxyTouch.position = Input.mousePosition;
                proxyTouch.phase = phase;
                proxyTouch.fingerId = 0;
                result.Add(proxyTouch);
            }
        }
        else
        {
            foreach(Touch touch in touches)
            {
                proxyTouch = new ProxyTouch();
                proxyTouch.position = touch.position;
                proxyTouch.phase = touch.phase;
                proxyTouch.fingerId = touch.fingerId;
                result.Add(proxyTouch);
            }
        }

        // While Space is held the cursor is added as finger 1, with z cleared so it is a flat
        // screen point.
        if(Application.isEditor && Input.GetKey(KeyCode.Space))
        {
            Vector3 screenPosition = Camera.main.WorldToScreenPoint(transform.position);
            screenPosition.z = 0;

            proxyTouch = new ProxyTouch();
            proxyTouch.position = screenPosition;
            proxyTouch.phase = phase;
            proxyTouch.fingerId = 1;
            result.Add(proxyTouch);
        }

        return result;
    }

    /// <summary>
    /// Only the nearest collider hit from Camera.main gets OnTouch or OnTouchRelease, and only if
    /// it has a detector; then every active detector in the scene gets the Anywhere variant.
    /// Messages reach each detector's own GameObject, not listeners added through
    /// addExternalListener.
    /// </summary>
    private void SendToDetectors(bool up, Vector3 screenPoint)
    {
        Ray ray = Camera.main.ScreenPointToRay(screenPoint);
        Debug.DrawLine(ray.origin, ray.origin + ray.direction * 999);

        RaycastHit hit;
        bool hasHit = Physics.Raycast(ray, out hit, float.MaxValue);

        UnityInputDetectorBehaviour hitDetector = null;
        if(hasHit)
        {
            hitDetector = hit.transform.GetComponent<UnityInputDetectorBehaviour>();
        }

        List<UnityInputDetectorBehaviour> detectors = UnityObjectHelper.FindObjectsByTypeAsList<UnityInputDetectorBehaviour>();

        if(up)
        {
            if(hitDetector != null)
            {
                hitDetector.SendMessage("OnTouchRelease", CreateTouch(screenPoint), SendMessageOptions.DontRequireReceiver);
            }

            foreach(UnityInputDetectorBehaviour d in detectors)
            {
                d.SendMessage("OnTouchReleaseAnywhere", CreateTouch(screenPoint), SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            if(hitDetector != null)
            {
                hitDetector.SendMessage("OnTouch", CreateTouch(screenPoint), SendMessageOptions.DontRequireReceiver);
            }

            foreach(UnityInputDetectorBehaviour d in detectors)
            {
                d.SendMessage("OnTouchAnywhere", CreateTouch(screenPoint), SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    private void SetToCameraCenter()
    {
        // Viewport (0.5, 0.5, 1) is the centre of the main camera's view, one unit in front of it.
        transform.position = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 1f));
    }

    void Update()
    {
        if(!Application.isEditor)
            return;

        Vector3 screenPosition = Camera.main.WorldToScreenPoint(transform.position);
        screenPosition.z = 0;

        // Key-down and key-up are tested before GetKey, which is also true on the down frame, so
        // each edge sends exactly one press or release.
        if(Input.GetKeyDown(KeyCode.Space))
        {
            phase = TouchPhase.Began;
            SendToDetectors(false, screenPosition);
        }
        else if(Input.GetKeyUp(KeyCode.Space))
        {
            phase = TouchPhase.Ended;
            SendToDetectors(true, screenPosition);
        }
        else if(Input.GetKey(KeyCode.Space))
        {
            // Held Space becomes Stationary when the screen position equals last frame's;
            // otherwise phase keeps its earlier value.
            if(screenPosition == lastPosition)
            {
                phase = TouchPhase.Stationary;
            }
        }
        else
        {
            // With Space up, a cursor that has left the screen is returned to the camera centre,
            // and its screen position is recomputed, keeping depth in z.
            if(!new Rect(0, 0, Screen.width, Screen.height).Contains(screenPosition))
            {
                SetToCameraCenter();
            }
            screenPosition = Camera.main.WorldToScreenPoint(transform.position);
        }

        // Translate moves in local space at speed units per second, e.g. speed 1 at 60 fps moves
        // about 0.0167 per frame; this runs after sampling, so lastPosition lags one frame.
        if(Input.GetKey(KeyCode.A))
        {
            transform.Translate(new Vector3(-speed * Time.deltaTime, 0, 0));
        }
        if(Input.GetKey(KeyCode.D))
        {
            transform.Translate(new Vector3(speed * Time.deltaTime, 0, 0));
        }
        if(Input.GetKey(KeyCode.W))
        {
            transform.Translate(new Vector3(0, speed * Time.deltaTime, 0));
        }
        if(Input.GetKey(KeyCode.S))
        {
            transform.Translate(new Vector3(0, -speed * Time.deltaTime, 0));
        }

        lastPosition = screenPosition;
    }

    void OnGUI()
    {
        if(Application.isEditor)
        {
            // GUI coordinates start top-left and screen coordinates bottom-left, so y is flipped:
            // lastPosition.y 100 on a 600-pixel screen draws at GUI y 500.
            GUI.DrawTexture(new Rect(lastPosition.x, Screen.height - lastPosition.y, 10, 10), texture);
        }
    }
}
