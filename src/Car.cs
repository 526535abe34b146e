/*
 * Moves a vehicle kinematically over ground found by raycasts. Update reads the throttle delegate
 * to accelerate, brake or coast a scalar velocity, turns clamped steer input into a speed-scaled
 * turn rate and raises onUpdate. FixedUpdate works on a detached proxy transform: four downward
 * rays either align it to the surface, hold the rear down while the nose rotates, or let it fall
 * under accumulated gravity. Whisker evasion is then added to the steer, the proxy is turned, and
 * the rigidbody velocity is set along the proxy's forward. The car takes the proxy's pose unless
 * locked, in which case it is only stopped.
 */
using UnityEngine;

public class Car : MonoBehaviour {

    public ThrottleFunction throttleFunction;
    
    public float evadeDegreeSecondNormal = 20f;
    public float evadeDegreeSecondUrgent = 30f;
    public float maxSpeed = 1f;
    public float breakTimeFromMaxSpeedTo0 = 2f;
    public float normalTimeFromMaxSpeedTo0 = 6f;
    public float steerDegreeSecond = 1f;
    float velocity = 0;
    CarWhiskers.EvadeDirection evadeDirection;
    CarWhiskers whiskers;
    Transform ownTransform;
    float normalDecel;
    float breakDecel;
    float steer;
    public float accel;
    float gravity = 0f;
    bool onGround;
    public float groundStickDistance = 0.1f;
    public Transform rearBottomPoint;
    public Transform frontBottomPoint;
    public Transform leftBottomPoint;
    public Transform rightBottomPoint;
    public float landingRotateSpeed = 1f;
    public float heightSpeedMultiplier = 1f;
    /// <summary>
    /// Ground rays skip the insideitems and DrivingTouchables layers.
    /// </summary>
    int allButInsideMask;
    public float steerInput;
    public SteerDirection normalEvadeDirectionOverride;
    public float angleForEmergencyPush = 80f;
    public float minAngleForEmergencyPush = 10f;
    float lastUsedSteerInput;
    Vector3 oldPosition;
    public bool ignoreWhiskers;
    float lastEffectiveSteer;
    /// <summary>
    /// Scratch transform for building the next pose; recopied from the car at the start of every
    /// physics step.
    /// </summary>
    Transform proxyTransform;
    float raycastOffset = 1f;
    /// <summary>
    /// Steering and evasion scale by speed relative to this value captured in Start, so later
    /// changes to maxSpeed do not alter those ratios.
    /// </summary>
    float origMaxSpeed;
    bool isAboveRoad = true;

    ThrottleInput lastUsedThrottleInput;
    public float maxNormalEvadeDistance = 11f;
    public float minNormalEvadeDistance = 1f;
    public float minEmenrgencyEvadeDistance = 6f;
    public bool locked;
    public bool doubleSpeedInEditor = true;

    public event OnImmediateSpeedSet onImmediateSpeedSet;
    public event OnUpdate onUpdate;

    void Start() {
        int insideitemsLayer = 1 << LayerMask.NameToLayer("insideitems");
        int drivingTouchablesLayer = 1 << LayerMask.NameToLayer("DrivingTouchables");
        allButInsideMask = ~(insideitemsLayer | drivingTouchablesLayer);
        // Rates chosen so braking from maxSpeed reaches zero in the given time; maxSpeed 1 over 2
        // seconds gives 0.5 per second.
        breakDecel = maxSpeed / breakTimeFromMaxSpeedTo0;
        normalDecel = maxSpeed / normalTimeFromMaxSpeedTo0;
        ownTransform = transform;
        oldPosition = ownTransform.position;
        whiskers = GetComponent<CarWhiskers>();
        velocity = 0f;
        // Angular velocity is capped at zero, so physics never spins the body; rotation comes only
        // from the proxy.
        rigidbody.maxAngularVelocity = 0f;
        origMaxSpeed = maxSpeed;

        // An unparented object, so its pose is independent of the car.
        GameObject proxyGameObject = new GameObject();
        proxyTransform = proxyGameObject.transform;

        proxyTransform.position = ownTransform.position;
        proxyTransform.rotation = ownTransform.rotation;
    }

    /// <summary>
    /// Strength 1 at minNormalEvadeDistance from the center, falling linearly to 0 at the front
    /// whisker length, then scaled by speed ratio: with min 1 and length 11, a hit at 6 gives 1 -
    /// 5/10 = 0.5, and at half of origMaxSpeed 0.25.
    /// </summary>
    float GetPercentageForNormalEvade(Vector3 point) {
        float dist = Vector3.Distance(point, whiskers.GetCenterWhiskerPosition());
        dist = Mathf.Clamp(dist, minNormalEvadeDistance, whiskers.GetFrontWhiskerDistance());
        float percentageFront = 1 - (dist - minNormalEvadeDistance) / (whiskers.GetFrontWhiskerDistance() - minNormalEvadeDistance);
        percentageFront *= this.velocity / origMaxSpeed;
        return percentageFront;
    }

    public float GetVelocity() {
        return velocity;
    }

    /// <summary>
    /// Returns a signed evade rate, negative for left; None and Both leave it at zero. Normal front
    /// evades are cancelled whenever the last steer input was nonzero, so the player's steering
    /// wins; urgent side evades are not.
    /// </summary>
    float GetEvadeDegreeSecond(out Vector3 normal) {
        if (ignoreWhiskers) {
            normal = Vector3.zero;
            return 0;
        }

        float evadeDegreeSecond = 0;

        Vector3 point = Vector3.zero;
        this.evadeDirection = whiskers.GetEvadingDirection(out normal, out point);
        bool normalEvadeException = false;

        switch (evadeDirection) {
            case CarWhiskers.EvadeDirection.Left:
                evadeDegreeSecond = - evadeDegreeSecondNormal * GetPercentageForNormalEvade(point);
                if (this.lastUsedSteerInput != 0)
                    evadeDegreeSecond = 0;
                normalEvadeException = true;
                break;
            case CarWhiskers.EvadeDirection.Right:
                evadeDegreeSecond = evadeDegreeSecondNormal * GetPercentageForNormalEvade(point);
                if (this.lastUsedSteerInput != 0)
                    evadeDegreeSecond = 0;
                normalEvadeException = true;
                break;
            case CarWhiskers.EvadeDirection.LeftUrgent:
                evadeDegreeSecond = - evadeDegreeSecondUrgent * GetPercentageForUrgent(point);
                break;
            case CarWhiskers.EvadeDirection.RightUrgent:
                    evadeDegreeSecond = evadeDegreeSecondUrgent * GetPercentageForUrgent(point);
                break;
        }

        if (normalEvadeException) {
            switch (this.normalEvadeDirectionOverride) {
                case SteerDirection.Left:
                    // The override keeps the magnitude and forces the sign from SteerDirection: a
                    // computed 5 with Left becomes -5.
                    evadeDegreeSecond = Mathf.Abs(evadeDegreeSecond) * (int)SteerDirection.Left;
                    break;
                case SteerDirection.Right:
                    evadeDegreeSecond = Mathf.Abs(evadeDegreeSecond) * (int)SteerDirection.Right;
                    break;
            }
        }

        return evadeDegreeSecond;
    }



    public float GetBreakDeceleration() {
        return breakDecel;
    }

    void Update() {
        ThrottleInput throttleInput = throttleFunction();

        switch (throttleInput) {
            case ThrottleInput.Forward:
                // Moves toward maxSpeed at accel per second, or toward twice maxSpeed when
                // doubleSpeedInEditor is set.
                velocity = Mathf.MoveTowards(velocity,this.doubleSpeedInEditor ? 2f * maxSpeed : maxSpeed, accel * Time.deltaTime);
                break;
            case ThrottleInput.Brake:
                velocity = Mathf.MoveTowards(velocity, 0, breakDecel * Time.deltaTime);
                break;
            case ThrottleInput.None:
                // Below this small threshold coasting leaves the velocity as it is.
                if (velocity > 0.0001f) {
                    velocity = Mathf.MoveTowards(velocity, 0, normalDecel * Time.deltaTime);
                }
                break;
        }

        lastUsedThrottleInput = throttleInput;
        
        this.steer = 0;
        // The clamped value is written back to the public field. Turn rate is proportional to
        // speed: steerDegreeSecond 1, input 0.5 and half speed give 0.25, and a stopped car cannot
        // turn.
        this.steerInput = Mathf.Clamp(steerInput, -1, 1);
        float speedMultiplier = this.velocity / origMaxSpeed;
        this.steer = this.steerDegreeSecond * steerInput * speedMultiplier;
        // Read by GetEvadeDegreeSecond during physics to suppress normal evades while the player
        // steers.
        this.lastUsedSteerInput = this.steerInput;

        if (this.onUpdate != null) {
            onUpdate();
        }
    }

    public ThrottleInput GetLastUsedThrottleInput() {
        return lastUsedThrottleInput;
    }

    public float GetLastUsedSteerInput() {
        return this.lastUsedSteerInput;
    }

    public float GetLastEffectiveSteer() {
        return lastEffectiveSteer;
    }

    public bool IsAboveRoad() {
        return isAboveRoad;
    }

    void FixedUpdate() {
        proxyTransform.rotation = ownTransform.rotation;
        proxyTransform.position = ownTransform.position;

        isAboveRoad = false;
        // Rays start raycastOffset above each bottom point along the car's up, so a point slightly
        // below the surface still finds it.
        Vector3 extraPos = proxyTransform.up * raycastOffset;

        bool anyRayMissed = false;

        //front bottom point

        Ray frontRay = new Ray(this.frontBottomPoint.position + extraPos, -proxyTransform.up);
        RaycastHit frontHit;
        if (!Physics.Raycast(frontRay, out frontHit, float.MaxValue, this.allButInsideMask)) {
            // Any miss makes every ground branch below skip, so the car keeps its height that
            // step.
            anyRayMissed = true;
        }
        // Measured from the bottom point itself, not the raised ray origin; a missed ray is kept
        // out of the branches below by anyRayMissed.
        float distanceToFrontHit = Vector3.Distance(frontHit.point, this.frontBottomPoint.position);

        //rear bottom point

        Ray rearRay = new Ray(this.rearBottomPoint.position + extraPos, -proxyTransform.up);
        RaycastHit rearHit;
        if (!Physics.Raycast(rearRay, out rearHit, float.MaxValue, this.allButInsideMask)) {
            anyRayMissed = true;
        }
        Ray leftRay = new Ray(this.leftBottomPoint.position + extraPos, -proxyTransform.up);
        RaycastHit leftHit;
        if (!Physics.Raycast(leftRay, out leftHit, float.MaxValue, this.allButInsideMask)) {
            anyRayMissed = true;
        }
        Ray rightRay = new Ray(this.rightBottomPoint.position + extraPos, -proxyTransform.up);
        RaycastHit rightHit;
        if (!Physics.Raycast(rightRay, out rightHit, float.MaxValue, this.allButInsideMask)) {
            anyRayMissed = true;
        }
        isAboveRoad = !anyRayMissed;
        float distanceToRearHit = Vector3.Distance(rearHit.point, this.rearBottomPoint.position);

        bool isOnGround = this.onGround;
        // Both ends within the stick distance: the rear sits on its hit and the proxy aims at the
        // front hit, with an up vector perpendicular to the left-right hit line, so the body
        // follows slope and camber.
        if (distanceToRearHit <= groundStickDistance && distanceToFrontHit <= groundStickDistance && !anyRayMissed) {

            Vector3 leftRightDir = rightHit.point - leftHit.point;
            Vector3 tempHitDir = (rightHit.point - leftHit.point) + proxyTransform.forward;
            Vector3 upDir = Vector3.Cross(tempHitDir, leftRightDir);

            this.proxyTransform.position = rearHit.point;
            this.proxyTransform.LookAt(frontHit.point, upDir);

            gravity = 0f;
            onGround = true;
        } else if (distanceToRearHit <= groundStickDistance && distanceToFrontHit > groundStickDistance && !anyRayMissed) {
            proxyTransform.position = rearHit.point;


            Vector3 leftRightDir = rightHit.point - leftHit.point;
            Vector3 tempHitDir = (rightHit.point - leftHit.point) + proxyTransform.forward;
            Vector3 upDir = Vector3.Cross(tempHitDir, leftRightDir);

            proxyTransform.LookAt(proxyTransform.position + proxyTransform.forward, upDir);
            proxyTransform.RotateAroundLocal(Vector3.right, -Time.deltaTime * this.landingRotateSpeed);

            gravity = 0f;
            onGround = true;
        } else if (!anyRayMissed) {
            gravity += 9.81f * Time.deltaTime;
            proxyTransform.Translate(Vector3.down * gravity * Time.deltaTime);
            onGround = false;
        }

        float effectiveSteer = this.steer;


        Vector3 normal;
        Vector3 point;
        // Used only to test for any evasion; GetEvadeDegreeSecond casts the whiskers again for the
        // amount.
        if (whiskers.GetEvadingDirection(out normal, out point) != CarWhiskers.EvadeDirection.None) {
            float evadeDegreeSecond = GetEvadeDegreeSecond(out normal);
            effectiveSteer += evadeDegreeSecond;
        }
        // Player steer plus evasion, kept for GetLastEffectiveSteer.
        this.lastEffectiveSteer = effectiveSteer;
        proxyTransform.RotateAroundLocal(Vector3.up, effectiveSteer * Time.fixedDeltaTime);
        
        // Pitch changes speed: forward.y 0.2 uphill with multiplier 1 gives 0.8 times velocity,
        // and -0.2 downhill gives 1.2.
        float inverseHeightMultiplier = 1 + -proxyTransform.forward.y * this.heightSpeedMultiplier;
        Vector3 target = proxyTransform.forward * (this.velocity * inverseHeightMultiplier);

        if (locked) {
            // A locked car has its velocity cancelled and keeps its transform, so this step's
            // proxy pose is discarded.
            rigidbody.AddForce(Vector3.zero - rigidbody.velocity, ForceMode.VelocityChange);
        } else {
            ownTransform.position = proxyTransform.position;
            ownTransform.rotation = proxyTransform.rotation;
            // The velocity change sets the rigidbody velocity to exactly target in one step.
            rigidbody.AddForce(target - rigidbody.velocity, ForceMode.VelocityChange);
        }
    }

    /// <summary>
    /// Strength 1 at minEmenrgencyEvadeDistance, 0 at the side whisker length, not scaled by speed:
    /// with 6 and 10, a hit at 8 gives 0.5.
    /// </summary>
    float GetPercentageForUrgent(Vector3 point) {
        float dist = Vector3.Distance(point, whiskers.GetCenterWhiskerPosition());
        dist = Mathf.Clamp(dist, minEmenrgencyEvadeDistance, whiskers.GetSideWhiskerDistance());
        float percentageFront = 1 - (dist - minEmenrgencyEvadeDistance) / (whiskers.GetSideWhiskerDistance() - minEmenrgencyEvadeDistance);
        return percentageFront;
    }

    public float GetSteerSpeed() {
        return this.steer;
    }

    public float getMaxSteerSpeed() {
        return this.steerDegreeSecond;
    }

    public void ImmediateSetSpeed(float _speed) {
        Debug.Log("ImmediateSetSpeed " + _speed);
        // Skips the ramp, and listeners such as CarBody reset their baseline so the jump is not
        // read as acceleration.
        this.velocity = _speed;
        if (onImmediateSpeedSet != null) {
            onImmediateSpeedSet();
        }
    }

    public enum SteerDirection {
        None = 0,
        Left = -1,
        Right = 1
    }

    public enum ThrottleInput {
        None=0,
        Forward = 1,
        Brake = 2
    }

    public delegate ThrottleInput ThrottleFunction();
    public delegate void OnImmediateSpeedSet();
    public delegate void OnUpdate();
}
