/*
 * Runs the brush-washing step. It counts how many brushes are spinning fast enough to wash and
 * accumulates washing time while any of them are. After 5 s in total, CleanCompleted disables
 * every brush, makes the bus happy and shining, raises BusEvents.CleanBus, and moves on to the
 * next step 3 s later.
 */
using UnityEngine;

public class BrushesManager : StepStateDispatcher
{
    public const float WASHING_TIME = 5f; //5s

    private DirtyBus bus;
    private BrushController[] controllers;
    private int controllerCount;
    private int controllersWashing;
    private bool washing;
	private float washingTimeSpent = 0f;
    private Texture2D cleanTexture;
	// Use this for initialization
	void Awake ()
	{
	    bus = UnityObjectHelper.FindObjectByType<DirtyBus>();
        // Keeps the material texture of the car/car2 child alive across scene loads.
        cleanTexture = bus.transform.Find("car/car2").renderer.material.mainTexture as Texture2D;
        DontDestroyOnLoad(cleanTexture);
        controllers = GetComponentsInChildren<BrushController>();
		for(int i=0; i<controllers.Length; i++)
        {
			// Each controller re-dispatches its brush's clean events, so OnCleanStart and
			// OnCleanStop below get one call per brush change.
			controllers[i].AddEventListener(this.gameObject);
		}
	}

	void Start ()
	{
	
	}

	// Update is called once per frame
	void Update ()
	{
		if(washing)
		{
			// washingTimeSpent is set only at declaration, so pauses keep earlier progress. For
			// example, 3 s of washing, a pause, then 2 s more completes the step.
			washingTimeSpent+=Time.deltaTime;
			if(washingTimeSpent>=WASHING_TIME)
			{
				washing = false;
				CleanCompleted();
			}
		}
	}

    public override void InitStep()
    {
        for (int i = 0; i < controllers.Length; i++)
        {
            // Re-enables the colliders that DeactivateBrush turned off.
            controllers[i].transform.collider.enabled = true;
            controllers[i].ActivateBrush();
        }
    }

    void OnCleanStart()
    {
        controllersWashing++;
		bus.TurnItch();
        washing = true;
    }
    void OnCleanStop()
    {
        controllersWashing--;
        // The timer pauses only once no brush is counting as washing.
        washing = controllersWashing > 0;
    }

    private void CleanCompleted()
    {
        for(int i=0; i<controllers.Length; i++)
        {
            controllers[i].DeactivateBrush();
        }
		bus.TurnHappy();
        bus.ShineForSeconds(3f);
        BusEvents.CleanBus();
        // The delay matches the 3 s shine, so the step ends after it finishes.
        Invoke("MoveToNextStep",3f);
    }
}
