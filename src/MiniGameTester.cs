using UnityEngine;

public class MiniGameTester : DispatchingMonoBehaviour {
	public static bool allowTesters = true;
	GameStepManager manager;
	public GameStepInfo startAtStep;
	bool active;
	bool initialized;
	
	void Awake()
	{
		// Only one tester may run in a scene; copies that wake after one is running destroy
		// themselves.
		MiniGameTester[] testers = FindObjectsOfType(typeof(MiniGameTester)) as MiniGameTester[];
		foreach (MiniGameTester tester in testers)
		{
			if (tester.active)
			{
				Destroy(gameObject);
				return;
			}
		}
		if (MiniGameTester.allowTesters)
		{
			Debug.Log ("MiniGameTester creating stepManager");
			active = true;
			GameObject go = new GameObject();
			manager = go.AddComponent<GameStepManager>();
		}
		else
		{
			Destroy (this.gameObject);
		}
	}
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Initialization waits for the first Update, so all objects have had Start and can answer
		// OnPrepareSceneForTest first.
		if (initialized)
		{
			return;
		}
		if (!active)
		{
			return;
		}
		DispatchMessage("OnPrepareSceneForTest", null);
		if (startAtStep != null)
		{
			// Passes the chosen step's id as the count of steps to skip.
			manager.Initialize((uint)startAtStep.id);
		}
		else
		{
			manager.Initialize(0);
		}
		initialized = true;
	}
}
