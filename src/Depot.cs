/*
 * Runs the depot stop: when the bus stops there a back button appears, and the washing and
 * painting buttons load minigames. After such a load the static driveOutOnLoad flag makes the next
 * patch activation drive the bus out, as the back button does. Driving out hands the bus to
 * auto-drive from the stop position to the drive-in position under its own camera and audio
 * listener, and completion restores player control, cameras and the road collider.
 */
using UnityEngine;

public class Depot : MonoBehaviour {

    [SerializeField]
    Collider roadColliderToDisable;

    Transform busTransform;

    bool inSequence = false;

    /// <summary>
    /// Static so it keeps its value across the minigame load that sets it.
    /// </summary>
    static bool driveOutOnLoad = false;

    [SerializeField]
    StopSituation situation; 

    [SerializeField]
    UnityInputDetectorBehaviour washingButton;
    [SerializeField]
    UnityInputDetectorBehaviour paintingButton;

    Bus bus;

    [SerializeField]
    Patch patch;

    [SerializeField]
    Camera driveOutCamera;

    DrivingGameBackButton backButton;

    NewGearShifter gear;

    AudioListener audioListener;

    // Use this for initialization
    void Start() {
        busTransform = Bus.GetInstance().GetTransform();

        situation.onBusStopped += OnBusStopped;
        situation.onBusTouch += OnBusTouch;

        patch.onActiveChange += OnPatchActivate;

        // Lets this object's OnTouch receive touches made on the two buttons.
        washingButton.addExternalListener(gameObject);
        paintingButton.addExternalListener(gameObject);

        // Paired with RemoveExclusiveCamera in OnDestroy.
        UnityInputDetectorBehaviour.AddExclusiveCamera(situation.cameras[0].GetCamera());

        bus = Bus.GetInstance();

        driveOutCamera.enabled = false;

        backButton = UnityObjectHelper.FindObjectByType<DrivingGameBackButton>();

        backButton.Toggle(false);

        gear = NewGearShifter.GetInstance();

        audioListener = driveOutCamera.GetComponent<AudioListener>();

        audioListener.enabled = false;

    }

    void OnPatchActivate(Patch patch, bool active) {
        // The active value is not checked, so any activation change consumes the flag.
        if(driveOutOnLoad) {
            driveOutOnLoad = false;
            DriveOut();
        }
    }

    public Patch GetPatch() {
        return patch;
    }

    void OnAutoDriveComplete() {
        bus.onAutoDriveComplete -= OnAutoDriveComplete;
        bus.TogglePlayerControl(true);
        roadColliderToDisable.enabled = true;
        driveOutCamera.enabled = false;

        audioListener.enabled = false;

        bus.insideCamera.Toggle(false);
        bus.rearCamera.Toggle(true);
        gear.ToggleVisible(true);
    }

    // Update is called once per frame
    void Update() {

    }

    void OnTouch(UnityInputDetectorTouch touch) {

        // Listeners are dropped before loading so each button press leads to one load.
        washingButton.removeExternalListener(gameObject);
        paintingButton.removeExternalListener(gameObject);

        if(touch.source == washingButton) {
            PandaBusLoader.LoadMinigame(MinigameType.Washing4);
        }
        else if(touch.source == paintingButton) {
            PandaBusLoader.LoadMinigame(MinigameType.Gas5);
        }

        driveOutOnLoad = true;
    }


    void OnTriggerEnter(Collider c) {
        if(c.transform == busTransform) {
            animation.Rewind();
            animation.Play();
        }
    }

    void OnDoorOpen() {
        AnimationHelper.SetPlaySpeed(animation, 0);
    }

    void OnBusTouch(StopSituation stopSituation) {
        roadColliderToDisable.enabled = false;

        inSequence = true;
    }

    void OnBusStopped(StopSituation stopSituation) {

        // Looked up again if Start found none.
        if(backButton == null) {
            backButton = UnityObjectHelper.FindObjectByType<DrivingGameBackButton>();
        }

        backButton.Toggle(true);
        // Unsubscribed in OnBackClick, so one back click drives out once.
        backButton.onClick += OnBackClick;

    }

    void OnBackClick() {
        backButton.Toggle(false);
        backButton.onClick -= OnBackClick;
        DriveOut();
    }

    void DriveOut() {

        roadColliderToDisable.enabled = false;

        Vector3 stopPosition = situation.GetStopPosition();
        Vector3 target = situation.GetDriveInPosition();

        bus.insideCamera.Toggle(false);
        bus.rearCamera.Toggle(false);

        driveOutCamera.enabled = true;
        audioListener.enabled = true;

        gear.ToggleVisible(false);

        bus.onAutoDriveComplete += OnAutoDriveComplete;

        // The bus is placed at the stop facing the drive-in point, then drives there: stop (0,0,0)
        // and drive-in (0,0,10) give facing (0,0,1).
        bus.SetPosition(stopPosition, (target - stopPosition).normalized);
        bus.AutoDriveTo(target);

    }

    // called by animation event
    void OnDoorClosed() {
    }

    void OnDestroy() {
        UnityInputDetectorBehaviour.RemoveExclusiveCamera(situation.cameras[0].GetCamera());
    }
}
