/*
 * Keeps a chase camera behind a target transform and turns horizontal drags into steering for a
 * car. Start records the camera's local pose relative to its parent, then detaches it so it can
 * follow with lag. Each physics step it smooth-damps toward the target-space offset, with height
 * damped on its own, and looks ten units ahead of the target. Bus position resets snap it to the
 * offset instead, and tunnel events halve or restore the offset. Touch handlers claim one finger,
 * and Update reads that finger's horizontal travel as steer input while drag steering is active.
 */
using UnityEngine;

public class BusRearCamera : MonoBehaviour {

    private Vector3 positionTweenVelocity = Vector3.zero;
    public float positionFollowTime = 0.1f;
    public float yPositionFollowTime = 0.1f;
    Vector3 origOffset;
    Vector3 offset;
    Quaternion relativeRotation;
    public float rotationDegSec = 22;
    Transform ownTransform;
    Transform target;
    Camera ownCamera;
    AudioListener ownAudioListener;
    float yPositionTweenVelocity;
    float rotationTweenVelocity;
    bool on = true;
    Bus bus;
    /// <summary>
    /// -1 means no finger is held; a non-negative value is the id of the finger whose drag steers.
    /// </summary>
    int fingerId = -1;
    float dragStartX;
    public float steerInputMultiplier = 1.1f;
    [SerializeField] Car car;
    Vector3 lastPosition;
    TunnelMarker enteredMarker;
    /// <summary>
    /// Set in Awake, so GetInstance returns the most recently awakened camera.
    /// </summary>
    static BusRearCamera instance;

    void Awake() {
        instance = this;
        ownCamera = GetComponentInChildren<Camera>();
        ownAudioListener = ownCamera.GetComponent<AudioListener>();
        ownTransform = transform;
    }

    void Start() {
        // Read before the parent is cleared below, while the pose is still relative to the target.
        relativeRotation = ownTransform.localRotation;
        offset = ownTransform.localPosition;
        origOffset = offset;
        target = ownTransform.parent;
        ownTransform.parent = null;

        UnityInputDetectorBehaviour.AddExclusiveCamera(ownCamera);
        
        bus = Bus.GetInstance();
        bus.onSetPosition += OnBusSetPosition;
        TunnelMarker.onTunnelExit += OnTunnelExit;
        TunnelMarker.onTunnelEnter += OnTunnelEnter;
    }

    public Transform GetTransform() {

        return ownTransform;
    }

    public static BusRearCamera GetInstance() {
        return instance;
    }

    void OnTunnelEnter(TunnelMarker marker) {
        // Inside a tunnel the camera sits at half the original offset, e.g. (0, 4, -10) becomes
        // (0, 2, -5); exit restores the stored original, so repeated enters do not compound.
        offset = origOffset * 0.5f;
    }

    void OnTunnelExit(TunnelMarker marker) {
        offset = origOffset;
    }

    void OnBusSetPosition() {
        // Snaps without damping, so a teleported bus does not cause a long slide.
        Vector3 newPos = target.TransformPoint(offset);
        Quaternion newRot = target.rotation * relativeRotation;

        ownTransform.position = newPos;
        ownTransform.rotation = newRot;
    }
    
    void OnTouch(UnityInputDetectorTouch touch) {
        // Only the first finger is taken; others are ignored until it is released.
        if (fingerId > -1)
            return;
        this.fingerId = touch.fingerId;
        this.dragStartX = touch.position.x;
        this.lastPosition = touch.position;
    }

    void OnTouchReleaseAnywhere(UnityInputDetectorTouch touch) {
        if(fingerId == touch.fingerId)
            this.fingerId = -1;
    }

    void Update() {
        if (DrivingGame.steeringMode == DrivingGame.SteeringMode.Drag) {
            if (fingerId > -1) {

                Vector3 inputPos = Input.mousePosition;
                // In the editor the mouse stands in for the touch; on a device it is the touch with
                // the held finger's id.
                if (!Application.isEditor)
                    inputPos = System.Array.Find(Input.touches, t => t.fingerId == fingerId).position;

                // Half the screen width of travel is full lock: on a 1000-pixel screen a 250-pixel
                // drag gives 0.5, times 1.1 gives 0.55, then clamped to [-1, 1].
                float steerInput = (inputPos.x - dragStartX) / (Screen.width / 2f);
                steerInput = Mathf.Clamp(steerInput * steerInputMultiplier, -1, 1);
                this.car.steerInput = steerInput;
            } else {
                // With no finger held, steering is zeroed only while the camera is on.
                if (on)
                    this.car.steerInput = 0;
            }
        }
    }

    private void FixedUpdate() {
        Vector3 newPos = target.TransformPoint(offset);
        Quaternion newRot = target.rotation * relativeRotation;
        
        float prevYPos = ownTransform.position.y;
        float newYPos = newPos.y;
        newPos = Vector3.SmoothDamp(ownTransform.position, newPos, ref positionTweenVelocity, positionFollowTime, float.MaxValue, Time.fixedDeltaTime);

        // The full vector is damped first, then y is replaced by its own damp from the previous
        // height, so vertical follow can use a different time.
        newPos.y = Mathf.SmoothDamp(prevYPos, newYPos, ref yPositionTweenVelocity, yPositionFollowTime, float.MaxValue, Time.fixedDeltaTime);
        ownTransform.position = newPos;
        // Rotation comes from this look target, not from relativeRotation.
        ownTransform.LookAt(target.position + target.forward * 10f);
    }

    public void Toggle(bool _on) {
        on = _on;
        // Turning off drops any held finger, so a stale drag cannot resume steering later.
        fingerId = on ? fingerId : -1;
        ownCamera.enabled = on;
        ownAudioListener.enabled = on;
    }

    public Camera GetCamera() {
        return ownCamera;
    }


    void OnDestroy() {
        UnityInputDetectorBehaviour.RemoveExclusiveCamera(ownCamera);
        // These events are static and outlive this component, so the handlers are removed here.
        TunnelMarker.onTunnelExit -= OnTunnelExit;
        TunnelMarker.onTunnelEnter -= OnTunnelEnter;
    }
}
