using UnityEngine;

/// <summary>
/// Every step class(used to controll everytime 
/// a different thing happens) must implements this in order
/// to let the game know that
/// is good to continue the next step
/// </summary>
public class StepStateDispatcher : DispatchingMonoBehaviour 
{

	#region ATTRIBUTES

	//so every step can controll the camera
	public Camera camera;
	
	public delegate void OnStepProcess();
	
	/// <summary>
	/// this was implemented so the game
	/// can controll things when a step finishes
	/// </summary>
	public event OnStepProcess OnNextStep;
	#endregion
	
	#region METHODS
	
	public void StartStep()
	{
		SwitchCamera();
		InitStep();
	}
	
	/// <summary>
	/// and then make it virtual cause not every step is the same
	/// so polymorphic must be operational here
	/// and it becomes one more of the methods
	/// to implement
	/// </summary>
	public virtual void InitStep()
	{
		
	}
	
	/// <summary>
	/// Two cause every step invokes it
	/// </summary>
	public void MoveToNextStep()
	{
		// Throws if no listener is attached, since the event is invoked without a null check.
		OnNextStep();
	}
	
	/// <summary>
	/// it disables the cameras that have the tag of the
	/// camera defined here and enables this one
	/// </summary>
	private void SwitchCamera()
	{
		Camera[] cameras = UnityObjectHelper.FindObjectsByType<Camera>();
		for(int i=0; i<cameras.Length; i++)
		{
			// Every camera sharing this step's camera tag is disabled, this one included; the next
			// line turns it back on, so it must come after the loop.
			if(cameras[i].CompareTag(camera.tag))
			{
				cameras[i].enabled = false;
			}
		}
		camera.enabled = true;
	}
	#endregion
}
