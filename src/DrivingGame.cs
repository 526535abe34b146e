/*
 * Sets up the driving scene. Awake starts the music and picks the steering mode. The first Update
 * sets the touch filters, finds the bus, places the first patch and drives the bus into that
 * patch's stop. On PandaBusLoader.onLoad it saves patch and seating data, and OnDestroy undoes the
 * input settings and the handler.
 */
using UnityEngine;

public class DrivingGame : MonoBehaviour
{


    public enum ThrottleMode
    {
        Normal,
        Auto,
    }

    public enum SteeringMode
    {
        Tilt,
        Drag,
    }

    private Bus bus;
    private Car car;




    private bool initialized;

    [SerializeField]
    private Patch editorForceStartPatch;
    [SerializeField]
    private int editorForceEntryPoint = -1;

    private BusInsideCamera insideCamera;

    [SerializeField]
    private Camera guiCamera;


    /// <summary>
    /// Static so that other scripts, such as the tutorial, can read the mode picked in Awake; it
    /// stays Drag unless an iOS device or the editor field changes it.
    /// </summary>
    public static SteeringMode steeringMode = SteeringMode.Drag;

    [SerializeField]
    private SteeringMode editorSteeringMode;
    void Awake()
    {
        MusicManager.SetClipNameSupplier(MusicSupplier.SupplyForScene);
        MusicManager.StartMusicFor(string.Empty);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // On iOS, devices whose model contains "iphone" steer by tilt and all others by drag;
        // non-editor platforms other than iOS keep the current value.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (SystemInfo.deviceModel.ToLower().Contains("iphone"))
                steeringMode = SteeringMode.Tilt;
            else
                steeringMode = SteeringMode.Drag;
        }
        else if (Application.isEditor)
        {
            steeringMode = editorSteeringMode;
        }

    }
    void Start()
    {
        if (Application.isEditor)
            Application.runInBackground = true;

        Debug.Log("devicemodel " + SystemInfo.deviceModel.ToLower());

        SeatingGameDrag.Load();
    }


    void Initialize()
    {
        PandaBusLoader.onLoad += OnLoad;

        UnityInputDetectorBehaviour.considerOnlyColliderWithScriptAttached = true;
        // Touches only reach colliders on the DrivingTouchables layer.
        UnityInputDetectorBehaviour.mask = (1 << LayerMask.NameToLayer("DrivingTouchables"));
        Application.targetFrameRate = 60;



        bus = UnityObjectHelper.FindObjectByType<Bus>();
        car = bus.GetComponent<Car>();

        insideCamera = UnityObjectHelper.FindObjectByType<BusInsideCamera>();

        UnityInputDetectorBehaviour.AddExclusiveCamera(guiCamera);

        BusStop stop;

        // In the editor, the serialized fields can force the first patch and its entry point.
        if (Application.isEditor)
            stop = Patch.PlaceFirst(new Vector3(0, 0, -4f), Vector3.forward, editorForceStartPatch, editorForceEntryPoint);
        else
            stop = Patch.PlaceFirst(new Vector3(0, 0, -4f), Vector3.forward);

        if (stop != null)
            stop.ImmediateDriveIn();




    }
    void Update()
    {

        // Initialize runs on the first frame rather than in Start, so the Start methods of the
        // scene's objects, SeatingGameDrag.Load among them, have already run.
        if (!initialized)
        {
            initialized = true;
            Initialize();
        }
    }



    void OnLoad(bool isDrivingGame)
    {


        Patch.Save();
        SeatingGameDrag.Save();


    }
    void OnDestroy()
    {
        // The touch filter set in Initialize is the driving scene's own; the next scene gets the default.
        UnityInputDetectorBehaviour.considerOnlyColliderWithScriptAttached = false;
        UnityInputDetectorBehaviour.mask = -1;
        UnityInputDetectorBehaviour.RemoveExclusiveCamera(guiCamera);
        PandaBusLoader.onLoad -= OnLoad;
    }
}
