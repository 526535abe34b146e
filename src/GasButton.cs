/*
 * A pump button with a color id that reports presses and releases and can glow, blink, or have
 * touch switched on and off. OnTouch records the finger and dispatches OnGasButtonPressed.
 * Releasing that finger, or any move reporting no source while a finger is tracked, dispatches
 * OnGasButtonReleased. Start turns the collider off, so Activate is needed before touches arrive.
 */
using UnityEngine;
using System.Collections;

public class GasButton : DispatchingMonoBehaviour 
{
	public enum ColorID { red, yellow, green, none }
	
	#region VARIABLES
	
	public ColorID colorID;
	public Color brightColor;
	
	private Color defaultColor;
	
	private int count;
	
	private AudioSource sound; 
	
	private int fingerId = -1;
	
	#endregion	
	
	#region MONO
	
	void Awake()
	{
		sound = GetComponentInChildren<AudioSource>();
	}
	
	void Start () {

		defaultColor = Color.black;
		Deactivate();
	}
	
	void Update () {
	
	}
	
	#region EVENT_MANAGERS
	private void OnTouch(UnityInputDetectorTouch touch)
	{
		fingerId = touch.fingerId;
		DispatchMessage("OnGasButtonPressed", this);
	}
	
	private void OnTouchReleaseAnywhere(UnityInputDetectorTouch touch)
	{
		if (fingerId == touch.fingerId)
		{
			fingerId = -1;
			if (IsInvoking("GasButtonPressed"))
			{
				CancelInvoke("GasButtonPressed");
			}
			else 
				DispatchMessage("OnGasButtonReleased", this);
		}
	}
	
	private void OnTouchMoveAnywhere(UnityInputDetectorTouch touch)
	{
		if (fingerId != -1 && touch.source == null)
		{
			DispatchMessage("OnGasButtonReleased", this);
			fingerId = -1;
		}
	}
	#endregion
	#endregion	
	#region METHODS
	
	public void TurnOnBright()
	{
		// Cancelling a pending SetDefaultColor stops a blink's half-second switch-off from
		// darkening a button that was just pressed.
		if (IsInvoking("SetDefaultColor"))
			CancelInvoke("SetDefaultColor");
		
		sound.Play();
		SetBrightColor();
	}
	
	public void TurnOffBright()
	{
		SetDefaultColor();
	}
	
	public void StartBlinking()
	{
		StartCoroutine(Blink());
	}
	
	IEnumerator Blink()
	{
		while(true)
		{
			// Each loop waits one second, lights the button, and schedules it dark after 0.5
			// seconds, so it glows for half a second in every 1.5-second cycle. StopAllCoroutines
			// ends the loop but not a SetDefaultColor already scheduled.
			yield return new WaitForSeconds(1);
			sound.Play();
			SetBrightColor();
			Invoke("SetDefaultColor", 0.5f);
		}
	}

	public void StopBlinking()
	{
		StopAllCoroutines();
	}
	
	/// <summary>
	/// callen by GasPump (pretty much what will do really,
	/// is activate controller in time)
	/// </summary>
	public void Activate()
	{
		collider.enabled = true;
	}
	
	public void Deactivate()
	{
		collider.enabled = false;
	}
	
	/// <summary>
	/// sets the light of the button by the brightColor declared here
	/// </summary>
	private void SetBrightColor()
	{
		renderer.material.SetColor("_AddColor", brightColor);
	}
	
	/// <summary>
	/// sets the light of the button always turned off
	/// </summary>
	private void SetDefaultColor()
	{
		renderer.material.SetColor("_AddColor", defaultColor);
	}
	#endregion	
}
