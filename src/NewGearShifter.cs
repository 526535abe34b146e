/*
 * Throttle lever dragged by one finger. The touch's angle around the stick, less any grab offset,
 * is clamped to the angle range and turned into a percentage that drives the bus throttle each
 * frame. The stick's pose eases towards that percentage. onThrottleButtonToggle fires when the
 * percentage crosses percBeforeStopTrigger. Blinking highlights invite a touch, and StopSituation
 * events restart the blinking or drop the lever to zero.
 */
using UnityEngine;

public class NewGearShifter : MonoBehaviour {

    public delegate void OnThrottleButtonToggle(bool on);
	
    public event OnThrottleButtonToggle onThrottleButtonToggle;

    public float minAngle;

    public float maxAngle;

    public Transform stickTransform;

    private bool on = true;

    private int fingerId = -1;



    public float percBeforeStopTrigger = 0.1f;

    public float blinkInterval = 0.3f;


    private static NewGearShifter instance;


    private Bus bus;

    private Vector3 visiblePosition;
    
    public Material material;

    public Color blinkColor;

    public bool highLighted;

    private int blinkCount;

    
    /// <summary>
    /// This is used as a rate in percentage units: after the Deg2Rad factor, 45 gives about 0.785
    /// per second, so a full sweep of the stick takes about 1.27 seconds.
    /// </summary>
    public float maxAngleSecond = 45f;


    private float lastPercentage;

    private Camera guiCamera;

    private BoxCollider ownCollider;

    private Plane ownPlane;

    /// <summary>
    /// Set when the knob is grabbed and added to each drag angle, so that the lever does not jump
    /// to the finger's direction.
    /// </summary>
    private float angleOffset;


    public Collider knobCollider;

    private float actualPercentage;
    


    void Awake() {
        instance = this;
    }

    public static NewGearShifter GetInstance() {
        return instance;
    }


    void Start() {

        bus = Bus.GetInstance();

        visiblePosition = transform.position;
        
        ownCollider = this.collider as BoxCollider;
        guiCamera = GUICamera.GetInstance().GetCamera();
        // This plane passes through the lever and faces -z; touch rays are intersected with it to
        // find where the finger points.
        ownPlane = new Plane(Vector3.back, transform.position);


        // Running Update once here applies the stick pose and a throttle of zero before the first
        // frame.
        Update();

        Invoke("ContinueBlinking", 3);
        
        StopSituation.onBusReleaseAny += OnBusReleaseAny;
        StopSituation.onBusDrivingInAny += OnBusDrivingInAny;
    }


    void OnTouch(UnityInputDetectorTouch touch) {
        Debug.Log("newGearShifter received touch " + touch.fingerId);
        // While one finger holds the lever, other touches are ignored until that finger is
        // released.
        if (fingerId > -1) {
            return;
        }

        fingerId = touch.fingerId;


        RaycastHit hit;
        Ray ray = GetTouchRay();
        // The knob collider is enabled only for this raycast and disabled again below.
        knobCollider.enabled = true;
        if (knobCollider.Raycast(ray, out hit, float.MaxValue)) {

            Vector3 vectorToTouch = GetWorldTouchPoint() - stickTransform.position;
            Debug.DrawLine(GetWorldTouchPoint(), stickTransform.position, Color.magenta, 2);

            float angle = Vector3.Angle(vectorToTouch, stickTransform.forward);

            // The cross product's z sign gives the turn direction, so angles on one side of the
            // stick are negative.
            bool isClockwise = Vector3.Cross(vectorToTouch, stickTransform.forward).z < 0;

            angle = isClockwise ? -angle : angle;
            angleOffset = angle;

            Debug.Log("clicked knob");

        } else {
            // A touch off the knob carries no offset, so the lever follows the finger's direction
            // directly.
            angleOffset = 0;
            Debug.Log("not clicked knob");
        }

        knobCollider.enabled = false;

        ToggleBlinking(false);
    }

    void OnBusDrivingInAny (StopSituation situation) {
        // Driving in releases the finger and sets the target to zero. SetPercentage runs Update,
        // so the throttle drops at once and the stick eases down.
        fingerId = -1;
        SetPercentage(0);
    }

    void OnBusReleaseAny (StopSituation situation) {
        ToggleBlinking(true);
    }

    private Vector3 GetMousePosition() {
        if (UnityEngine.Application.isEditor) {
            return Input.mousePosition;
        }

        // On device, the touch with the held finger's id.
        return System.Array.Find(Input.touches, t => t.fingerId == fingerId).position;
    }

    private Ray GetTouchRay() {
        Vector3 mousePosition = GetMousePosition();
        return guiCamera.ScreenPointToRay(mousePosition);
    }
  

    private Vector3 GetWorldTouchPoint() {
        Ray ray = GetTouchRay();
                
        float distance;
        // The hit point's z is forced to the stick's z, so the vector to the touch lies in the
        // stick's plane.
        ownPlane.Raycast(ray, out distance);
        Vector3 worldTouchPoint = ray.GetPoint(distance);
        worldTouchPoint.z = stickTransform.position.z;

        Debug.DrawLine(transform.position, worldTouchPoint);
        return worldTouchPoint;
    }

    void Update() {

        float angle = 0;

        if (fingerId != -1) {

            Vector3 vectorToTouch = GetWorldTouchPoint() - stickTransform.position;

            // The drag angle is measured from world left, unlike the grab offset, which is
            // measured from the stick's forward.
            angle = Vector3.Angle(vectorToTouch, Vector3.left);

            bool isClockwise = Vector3.Cross(vectorToTouch, Vector3.left).z > 0;

            angle = isClockwise ? -angle : angle;

            angle += angleOffset;

            // Clamping works with either ordering of minAngle and maxAngle.
            if (minAngle < maxAngle) {
                angle = Mathf.Clamp(angle, minAngle, maxAngle);
            } else {
                angle = Mathf.Clamp(angle, maxAngle, minAngle);
            }


            // With a range of 0 to 60, an angle of 15 gives 0.25. With a range of 60 to 0, an
            // angle of 45 gives (45 - 60) / (0 - 60) = 0.25.
            float percentage = (angle - minAngle) / (maxAngle - minAngle);


            // These fire only on a crossing. With the threshold at 0.1, going from 0.15 to 0.08
            // raises false, and going from 0.08 to 0.12 raises true.
            if (percentage <= percBeforeStopTrigger && lastPercentage > percBeforeStopTrigger && fingerId > -1) {
                if (onThrottleButtonToggle != null) {
                    onThrottleButtonToggle(false);
                }
            }

            if (percentage > percBeforeStopTrigger && lastPercentage <= percBeforeStopTrigger && fingerId > -1) {
                if (onThrottleButtonToggle != null) {
                    onThrottleButtonToggle(true);
                }
            }


            // Unless a stop raised above has dropped the finger and zeroed the lever.
            if (fingerId != -1)
                lastPercentage = percentage;
            
        }  

        // The stick shows actualPercentage, which lags behind the target, while the bus is
        // throttled with lastPercentage directly.
        actualPercentage = Mathf.MoveTowards(actualPercentage, lastPercentage , maxAngleSecond * Time.deltaTime * Mathf.Deg2Rad);  
        angle = actualPercentage * (maxAngle - minAngle) + minAngle;

        // Only the x Euler angle is replaced; the other axes keep their current values.
        Vector3 eulerAngles = stickTransform.rotation.eulerAngles;
        eulerAngles.x = angle;

        stickTransform.rotation = Quaternion.Euler(eulerAngles);

        bus.Throttle(lastPercentage);
        

    }
    
    
    
    void OnTouchReleaseAnywhere(UnityInputDetectorTouch touch) {

        // Releasing keeps lastPercentage, so the throttle stays where the finger left it.
        if(fingerId == touch.fingerId) {
        	fingerId = -1;
        }
    }

    public void ToggleVisible(bool _on) {

        on = _on;

        // The lever is hidden by moving it to a height of 10000; showing it restores the height
        // saved in Start.
        float newYPos = on ? visiblePosition.y : 10000;
        transform.position = Vector3Helper.ModifyY(transform.position, newYPos);
    }

    public float GetPercentage() {
        return lastPercentage;
    }

    public void SetPercentage(float percentage) {
        
        // While a finger still holds the lever, the Update below recomputes lastPercentage from
        // the touch and overwrites this value.
        angleOffset = 0;
        lastPercentage = percentage;
        
        Update();
    }
        
    public void ToggleBlinking(bool on) {
        // Both pending calls are cancelled first, so restarting never runs two blink schedules at
        // once.
        CancelInvoke("Blink");
        CancelInvoke("ContinueBlinking");
        if (on) {
            blinkCount = 0;
            Blink();
        } else {
            ToggleHighLight(false);
        }
    }
    
    private void Blink() {
        // The next call is scheduled before the counter check. After 8 toggles, which at 0.3
        // seconds is 2.4 seconds ending unlit, that call is cancelled and the cycle restarts 3
        // seconds later.
        Invoke("Blink", blinkInterval);
        ToggleHighLight(!highLighted);
        blinkCount++;
        if (blinkCount == 8) {
            CancelInvoke("Blink");
            ToggleHighLight(false);
            Invoke("ContinueBlinking", 3);
        }
    }
    
    private void ContinueBlinking() {
        blinkCount = 0;
        Blink();
    }
    
    private void ToggleHighLight(bool on) {
        highLighted = on;
        material.SetColor("_Color", on ? blinkColor : Color.black);
    }
   
}
