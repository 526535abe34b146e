/*
 * Drives the pump in the tire step. ConnectPipe plays come_to_tire and dispatches
 * OnPumpPipeConnected when the clip ends. A touch on the handle collider starts one push: the
 * handle is disabled, the pump waits for the current clip loop to end, then plays pumpup blended
 * with pump_inflate. After pumpup's length, the tire inflates by airByPush, and the handle is
 * re-enabled unless the tire reports full. DisconnectPipe plays pump_leave and dispatches
 * OnPumpPipeDisconnected a second later; Dispose raises OnNextStep and destroys the pump.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Pump : DispatchingMonoBehaviour
{
	// Fraction of the inflation motion (max motion = 1 fraction) obtained by pumping
	public float airByPush;
	FlatTire tire;
	Animation animation;
	bool pushed = false;
	private List<Vector3> path;
	private IEnumerator<Vector3> pathCursor;
	
	public delegate void OnPumpOver();
	public event OnPumpOver OnNextStep;
	
    void Start()
	{
		Minigame2Game game = UnityObjectHelper.FindObjectByType<Minigame2Game>();
		animation = game.GetComponentInChildren<Animation>();
	}
	
    void Update()
	{

    }
    
    void OnTouch(UnityInputDetectorTouch touch)
	{
		// pushed blocks overlapping pushes until OnHandlePushed clears it.
		if(!pushed) PushHandle();
    }
	
	public void Dispose()
	{
		OnNextStep();
		Destroy(gameObject);
	}
	
	public void ActivateHandle() {
		collider.enabled = true;
	}
	
	public void DeactivateHandle() {
		collider.enabled = false;
	}
	
	public void DefinePath(IEnumerable<Vector3> path)
	{
		this.path = new List<Vector3>(path);
		// Each MoveOnThePath call tweens to the next point over 2 s and dispatches OnPumpMoved;
		// calls past the last point do nothing.
		pathCursor = path.GetEnumerator();
	}
	
	public void MoveOnThePath()
	{
		if(pathCursor.MoveNext())
		{
			iTweenParams animParams = new iTweenParams();
			animParams.position = pathCursor.Current;
			animParams.time = 2f;
			animParams.onComplete = "OnMoved";
			animParams.onCompleteTarget = this.gameObject;
			iTween.MoveTo(gameObject, animParams.ToHash());
		}
	}
	
	
	private void OnMoved()
	{
		DispatchMessage("OnPumpMoved");
	}
	
	public void ConnectPipe(FlatTire tire)
	{
		this.tire = tire;
		animation.clip = animation["come_to_tire"].clip;
		animation.Play();
		Invoke("OnPipeConnected",animation.clip.length);
	}
	
	private void OnPipeConnected()
	{
		DispatchMessage("OnPumpPipeConnected");
	}
	
	public void DisconnectPipe()
	{	
		tire = null;
		animation.clip = animation["pump_leave"].clip;
		animation.Play();
		Invoke("OnPipeDisconnected",1f);
	}
	
	private void OnPipeDisconnected()
	{
		DeactivateHandle();
		DispatchMessage("OnPumpPipeDisconnected");
	}

	void PushHandle()
	{
		pushed = true;
		DeactivateHandle();
		StartCoroutine("DelayPushHandleAnimation");
	}
	
	IEnumerator DelayPushHandleAnimation()
	{
		float delay = 0f;
		if(animation.isPlaying)
		{
			AnimationState animState = animation[animation.clip.name];
			// Waits out the rest of the current loop. For example, a length of 2 s and a time of
			// 5.5 s give 5.5 % 2 = 1.5, so the delay is 0.5 s.
			delay = animState.length - (animState.time % animState.length);
		}
		
		yield return new WaitForSeconds(delay);
		
		animation.clip = animation["pumpup"].clip;
		animation.Play("pumpup");
		animation.Blend("pump_inflate");
		Invoke("OnHandlePushed",animation.clip.length);
	}
	
	void OnHandlePushed()
	{
		pushed = false;
		// When Inflate returns true, the tire is full, so the handle stays disabled and the tire's
		// TireRepaired message carries the step forward.
		if (!tire.Inflate(airByPush)) ActivateHandle();
	}
}
