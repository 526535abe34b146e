/*
 * Runs the scene's GameStepInfo steps in ascending id order while moving its own trio of cameras
 * to each step's cameras. Initialize is deferred to Start when called earlier and ignored after
 * the first run; it collects and sorts the steps, disables their cameras and audio listeners,
 * drops the requested number of leading steps, builds the trio from the first remaining step and
 * calls StepComplete. Each StepComplete takes the next step, sends it PrepareStep, moves or snaps
 * the cameras, and sends StartStep when the first transition ends or at once without one; with no
 * steps left it dispatches OnStepsCompleted.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameStepManager : DispatchingMonoBehaviour
{
	List<GameStepInfo> steps;
	bool initialized;
	GameStepInfo currentStep;
	bool stepStarted;
	float stepWidth;
	int startAtStep = -1;
		
	bool started;
	bool initOnStart;
	/// <summary>
	/// Start step held until Start runs the deferred Initialize.
	/// </summary>
	uint initStep;
	
	Camera frontCamera;
	Camera behindCamera;
	void Awake()
	{
		Debug.Log("GameStepManager awake");
		
	}
	// Use this for initialization
	void Start () {
		started = true;
		if (initOnStart)
		{
			Initialize(initStep);
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void Initialize (uint startStep) {
		if (initialized)
		{
			return;
		}
		if (!started)
		{
			initStep = startStep;
			initOnStart = true;
			return;
		}
		FindSteps();
		initialized = true;
		if (startStep > 0)
		{
			// startStep counts sorted steps to skip, e.g. 2 drops the two lowest ids; a count
			// larger than the list makes RemoveRange throw.
			steps.RemoveRange(0, (int)startStep);
		}
		PrepareCameras();
		StepComplete();
	}
	
	void FindSteps()
	{
		GameStepInfo[] foundSteps = FindObjectsOfType(typeof(GameStepInfo)) as GameStepInfo[];
		
		steps = new List<GameStepInfo>(foundSteps);
		
		steps.Sort(SortSteps);
		
		foreach (GameStepInfo stepInfo in steps)
		{
			List<Camera> stepCameraList = new List<Camera>();
			stepCameraList.Add(stepInfo.camera);
			stepCameraList.Add(stepInfo.frontCamera);
			stepCameraList.Add(stepInfo.behindCamera);
			foreach (Camera c in stepCameraList)
			{
				if (c != null)
				{
					c.enabled = false;
					// Clearing the tags leaves the manager's camera, tagged in PrepareCameras, as
					// the only one of these tagged MainCamera.
					c.tag = string.Empty;
					AudioListener al = c.GetComponent<AudioListener>();
					if (al != null)
					{
						al.enabled = false;
					}
				}
			}
		}
	}
	
	void PrepareCameras()
	{
		// The manager's own camera, added here if it has none, and two new ones make its trio at
		// depths 0, 1 and 2 matching GameStepInfo.
		if (camera == null)
		{
			this.gameObject.AddComponent<Camera>();
			this.gameObject.AddComponent<AudioListener>();
		}
		GameObject newCamera = new GameObject();
		frontCamera = newCamera.AddComponent<Camera>();
		
		frontCamera.clearFlags = CameraClearFlags.Depth;
		frontCamera.depth = 2;
		
		camera.depth = 1;
		camera.clearFlags = CameraClearFlags.Depth;
		camera.tag = "MainCamera";
	
		newCamera = new GameObject();
		behindCamera = newCamera.AddComponent<Camera>();
		behindCamera.depth = 0;
		// At least one step must remain after skipping, or indexing the empty list throws.
		GameStepInfo firstStep = steps[0];
		CopyCameraViewSettings(firstStep.frontCamera, frontCamera);
		CopyCameraViewSettings(firstStep.camera, camera);
		CopyCameraViewSettings(firstStep.behindCamera, behindCamera);
	}
	
	void CopyCameraViewSettings(Camera from, Camera to)
	{
		if (from != null)
		{
			to.orthographic = from.orthographic;
			to.orthographicSize = from.orthographicSize;
			to.fieldOfView = from.fieldOfView;
		}
		else
		{
			// A missing source camera disables the target instead of copying settings.
			to.enabled = false;
		}
	}
	
	int SortSteps(GameStepInfo a, GameStepInfo b)
	{
		// Ascending by id; equal ids compare as 0, so their relative order is not fixed by the
		// sort.
		if (a.id > b.id)
		{
			return 1;
		}
		
		if (a.id < b.id)
		{
			return -1;
		}
		
		return 0;
	}
	
	public void StepComplete()
	{
		if (steps.Count > 0)
		{
			currentStep = steps[0];
			// Cleared so OnTween starts this new step exactly once.
			stepStarted = false;
			steps.RemoveAt(0);
			currentStep.gameObject.SendMessage ("PrepareStep");
			
			MoveToNextCamera (frontCamera, currentStep.frontCamera, currentStep.doTransition, "OnFrontTweenUpdate");
			MoveToNextCamera (behindCamera, currentStep.behindCamera, currentStep.doTransition, "OnBehindTweenUpdate");
			MoveToNextCamera (camera, currentStep.camera, currentStep.doTransition, "OnNormalTweenUpdate");
			
			// Without a transition the cameras were placed at once, so the step starts
			// immediately.
			if (!currentStep.doTransition)
			{
				OnTween();
			}
		}
		else
		{
			DispatchMessage("OnStepsCompleted", null);
		}
	}
	
	void MoveToNextCamera (Camera own, Camera target, bool doTransition, string callbackName)
	{
		if (target == null)
		{
			// A step without this camera hides the matching manager camera for that step.
			own.enabled = false;
		}
		else
		{
			own.enabled = true;
			
			// Projection mode switches at once; it is not tweened.
			own.orthographic = target.orthographic;
			if (doTransition)
			{
				iTweenParams tweenParams = new iTweenParams();
				tweenParams.easeType = iTween.EaseType.easeOutCubic;
				tweenParams.position = target.transform.position;
				tweenParams.rotation = target.transform.eulerAngles;
				tweenParams.time = 1;
				tweenParams.onCompleteTarget = this.gameObject;
				// Each tweened camera's move and turn send OnTween when they end; only the first
				// starts the step.
				tweenParams.onComplete = "OnTween";
				
				iTween.MoveTo(own.gameObject, tweenParams.ToHash());
				iTween.RotateTo(own.gameObject, tweenParams.ToHash());
				
				// A second one-second tween moves the field of view to the target's, reporting
				// each value to callbackName, which sets the matching camera's fieldOfView.
				tweenParams = new iTweenParams();
				tweenParams.easeType = iTween.EaseType.easeOutCubic;
				tweenParams.time = 1;
				tweenParams.from = own.fieldOfView;
				tweenParams.to = target.fieldOfView;
				tweenParams.onUpdate = callbackName;
				tweenParams.onUpdateTarget = this.gameObject;
				iTween.ValueTo(own.gameObject, tweenParams.ToHash());
			}
			else
			{
				own.transform.position = target.transform.position;
				own.transform.rotation = target.transform.rotation;
				// Snapping also copies orthographic size and field of view, which the tweened path
				// only animates for field of view.
				CopyCameraViewSettings(target, own);
			}
		}
	}
	
	void OnNormalTweenUpdate (float val)
	{
		camera.fieldOfView = val;
	}
	
	void OnFrontTweenUpdate (float val)
	{
		frontCamera.fieldOfView = val;
	}
	
	void OnBehindTweenUpdate (float val)
	{
		behindCamera.fieldOfView = val;
	}
	
	void OnTween()
	{
		if (stepStarted)
		{
			return;
		}
		stepStarted = true;
		currentStep.gameObject.SendMessage ("StartStep");
	}
	
	public bool IsAtLastStep()
	{
		// False before Initialize has built the list; true once no steps remain queued.
		if (steps != null)
		{
			return steps.Count == 0;
		}
		return false;
	}
}
