/*
 * Tilts a vehicle body for acceleration and steering and swaps window and body materials. It hooks
 * its car's onUpdate, where the change in velocity since the last call sets a damped pitch and the
 * car's turn rate sets a rate-limited roll. Both are applied to a detached proxy that starts from
 * the parent's rotation, and the result is copied to the body. Tunnel events switch the window
 * renderers' shared material, and for the bus the body texture comes from saved data and is put
 * back on destroy.
 */
using UnityEngine;

public class CarBody : MonoBehaviour {

    public float accel2XAngle = 0.01f;
    public float maxXAngleSec = 0.01f;
    public float maxXAngle = 3f;
    public float maxZAngleSec = 0.1f;
    public float maxZAngle = 3f;
    public float collidingShakeDistance = 0.02f;
    public float dampTime = 0.4f;
    
    Vector3 localBasePosition;
    Transform ownTransform;
    Vector3 offset;
    float lastVelocity = 0;
    float velocityDelta = 0;
    float angle = 0;
    Transform chassis;
    [SerializeField] Car car;
    float steerRoll;
    Vector3 origLocalPosition;
    public bool FlipCubemap;
    public Cubemap busWindowTexture;
    public Cubemap busWindowTextureFliped;
    Bus bus;
    [SerializeField] Material windowsNormalMaterial;
    [SerializeField] Material windowsTunnelMaterial;
    [SerializeField] System.Collections.Generic.List<Renderer> windowRenderers;
    public Material bodyMaterial;
    Texture origBusTexture;
    [SerializeField] bool isBus = false;

    Transform proxyTransform;
    float angleVelocity;

    void Start() {
        SetTextureFlip(this.FlipCubemap);
        // Converted to radians once; steerRoll is clamped against the converted value, while
        // maxXAngle is used as entered.
        maxZAngle = maxZAngle * Mathf.Deg2Rad;
        bus = Bus.GetInstance();
        this.car.onImmediateSpeedSet += OnImmediateSpeedSet;
        ownTransform = transform;
        offset = new Vector3(0, 2, 0);
        localBasePosition = ownTransform.localPosition - offset;
        origLocalPosition = ownTransform.localPosition;
        this.chassis = ownTransform.parent;
        this.car.onUpdate += this.OnUpdate;

        TunnelMarker.onTunnelEnter += this.OnTunnelEnter;
        TunnelMarker.onTunnelExit += this.OnTunnelExit;

        if (this.isBus) {
            // The original is kept for OnDestroy; a null saved texture leaves the current one.
            this.origBusTexture = this.bodyMaterial.mainTexture;
            Texture newTexture = SaveGame.GetBusTexture();
            this.bodyMaterial.mainTexture = (newTexture != null) ? newTexture : this.bodyMaterial.mainTexture;
        }
        GameObject proxyGameObject = new GameObject();
        this.proxyTransform = proxyGameObject.transform;
    }

    void OnImmediateSpeedSet() {
        // Resets the baseline so an instant speed change gives a zero delta rather than a large
        // tilt.
        this.lastVelocity = this.car.GetVelocity();
    }

    public void OnUpdate() {
        // Restarting from the parent's rotation each call keeps tilts from accumulating.
        proxyTransform.rotation = ownTransform.parent.rotation;

        float delta = car.GetVelocity() - lastVelocity;
        velocityDelta = delta;

        // Speeding up by 0.5 since the last call with accel2XAngle 0.01 gives a goal of -0.005,
        // reached over dampTime and clamped to plus or minus maxXAngle.
        float goalAngle = delta * -accel2XAngle;
        angle = Mathf.SmoothDamp(angle, goalAngle, ref angleVelocity, dampTime);
        angle = Mathf.Clamp(angle, -maxXAngle, maxXAngle);
        
        proxyTransform.RotateAround(ownTransform.right, angle);

        lastVelocity = car.GetVelocity();

        float steerSpeed = this.car.GetSteerSpeed() / this.car.getMaxSteerSpeed();
        // The target is the turn-rate ratio times 0.1π, about 0.314 at full turn, moving at most
        // maxZAngleSec per second; the default 3-degree cap, about 0.052, wins first.
        steerRoll = Mathf.MoveTowards(this.steerRoll, steerSpeed * 0.1f * Mathf.PI, Time.deltaTime * this.maxZAngleSec);
        steerRoll = Mathf.Clamp(steerRoll, -maxZAngle, maxZAngle);
        proxyTransform.RotateAround(ownTransform.forward, steerRoll);

        float busSpeed = this.bus.GetSpeed() / this.bus.GetMaxSpeed();
        ownTransform.rotation = proxyTransform.rotation;
    }

    void OnTunnelEnter(TunnelMarker marker) {
        foreach (Renderer r in this.windowRenderers) {
            r.sharedMaterial = this.windowsTunnelMaterial;
        }
    }

    void OnTunnelExit(TunnelMarker marker) {
        foreach (Renderer r in this.windowRenderers) {
            r.sharedMaterial = this.windowsNormalMaterial;
        }
    }

    void SetTextureFlip(bool on) {
        // An empty list leaves textures alone. Editing the first renderer's shared material
        // changes every renderer that uses it.
        if (windowRenderers.Count == 0)
            return;

        Material windowMaterial = this.windowRenderers[0].sharedMaterial;
        if (on) {
            windowMaterial.mainTexture = this.busWindowTextureFliped;
            Debug.Log("fliped");
        } else {
            windowMaterial.mainTexture = this.busWindowTexture;
            Debug.Log("normal");

        }
    }

    public void ShakeFromBump() {
        this.animation.Play();
    }

    void OnDestroy() {
        if (isBus) {
            this.bodyMaterial.mainTexture = this.origBusTexture;
        }
        TunnelMarker.onTunnelEnter -= this.OnTunnelEnter;
        TunnelMarker.onTunnelExit -= this.OnTunnelExit;
        this.car.onImmediateSpeedSet -= OnImmediateSpeedSet;
        this.car.onUpdate -= this.OnUpdate;
        // The proxy is no child of the body, so it goes with it here.
        if (this.proxyTransform != null) {
            Destroy(this.proxyTransform.gameObject);
        }
    }
}
