using UnityEngine;

/// <summary>
/// Script used to controll the pump of the minigame
/// </summary>
public class GasPump : DispatchingMonoBehaviour 
{
	#region ATTRIBUTES
	
	private Pipe pipe;
	private GasButton[] buttons;
	private GasButton.ColorID gasSelected;
	private AudioSource plugSound;
	private AudioSource unplugSound;
	
	private bool inService;
	#endregion
	
	#region MONO
	
	void Awake () 
	{
		pipe = GetComponentInChildren<Pipe>();
		buttons = GetComponentsInChildren<GasButton>();
		gasSelected = GasButton.ColorID.none;
		plugSound = transform.Find("SoundPlug").audio;
		unplugSound = transform.Find("SoundUnplug").audio;
	}
	
	// Use this for initialization
	void Start () 
	{
		pipe.AddEventListener(gameObject);
		for (int i=0; 
			 i<buttons.Length; 
			 i++)
		{
			buttons[i].AddEventListener(gameObject);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
		#region EVENT_MANAGERS
	
	/// <summary>
	/// OnButtonPressed returns the button pressed so we can see the ColorID it has
	/// then if the gasSelected is none, we dispatch event OnGasSelected so
	/// every class who is listening to it will do their things, after this 
	/// assertion we proceed the common thing, which is filling 
	/// </summary>
	private void OnGasButtonPressed(GasButton button)
	{
		if (gasSelected == GasButton.ColorID.none)
		{
			// The first button pressed sets the fuel for the rest of the game; a different colour
			// afterwards only reports wrong gas and does not fill.
			gasSelected = button.colorID;
			DispatchMessage("OnGasSelected", button.colorID);	
		}
		else if (gasSelected != button.colorID)
		{
			DispatchMessage("OnFillingWrongGas", null);
			return;
		}

		pipe.Filling();
		DispatchMessage("OnFillingCorrectGas", null);
		button.TurnOnBright();
	}
	
	/// <summary>
	/// the StopFilling function will fire the StopFilling
	/// animation but if the player clicks a colorID that 
	/// doesnt corresponds with the level value, the current
	/// animation is going to be interrupted
	/// with a wrong pressed button by the player/kid 
	/// the secuency (wave ini , wave, wav ie) wont tak 
	/// all its necessary time to end, causing that it seems 
	/// buggyn but it only affects the interaction with the user
	/// </summary>
	private void OnGasButtonReleased(GasButton button)
	{
		// Releases are ignored when the buttons are not in service, so after unplugging the pipe
		// is not asked to stop.
		if (inService)
		{
			pipe.StopFilling();
			button.TurnOffBright();
			DispatchMessage("OnStopFilling", null);
		}
	}
	#endregion
	#endregion
	
	#region METHODS
	
	/// <summary>
	/// loops to every button to enlight it
	/// </summary>
	public void EnlightButtons()
	{
		for (int i=0; 
			 i<buttons.Length; 
			 i++)
		{
			buttons[i].StartBlinking();
		}
	}
	
	/// <summary>
	/// loops to every button to ligh it off
	/// </summary>
	public void LightOffButtons()
	{
		for (int i=0; 
			 i<buttons.Length; 
			 i++)
		{
			buttons[i].StopBlinking();
		}
	}
	
	/// <summary>
	/// connects pipe
	/// </summary>
	public void StartService()
	{
		// Play(4) delays the sound by samples, not seconds.
		plugSound.Play(4);
		
		float time = pipe.ConnectUp();
		// Waits for the pipe_in clip length before announcing the connection, so the buttons open
		// only after the plug-in animation.
		Invoke("NotifyPipeConnected", time);
	}
	
	public void StopService()
	{
		unplugSound.Play();
		pipe.Dispose();
		DispatchMessage("OnPipeUnplug", null);
	}
	
	/// <summary>
	/// loops to every button to set the active collider on
	/// </summary>
	public void ActivateAllGasButtons()
	{
		for (int i=0; 
			 i<buttons.Length; 
			 i++)
		{
			buttons[i].Activate();
		}
		
		// inService gates OnGasButtonReleased; it is true only while the buttons are enabled.
		inService = true;
	}
	
	/// <summary>
	/// loops to every button to set the active collider off
	/// </summary>
	public void DeactivateGasButtons()
	{
		for (int i=0; 
			 i<buttons.Length; 
			 i++)
		{
			buttons[i].Deactivate();
		}
		
		inService = false;
	}
	
	#region INVOKES
	//disped message by invoke
	private void NotifyPipeConnected()
	{
		DispatchMessage("OnPipeConnected", null);
	}
	
	#endregion
	#endregion
}
