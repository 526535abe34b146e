using UnityEngine;

/// <summary>
/// Trunk lid driven by one clip: normalized time 0 is open and 1 is closed.
/// </summary>
public class BusTrunk : MonoBehaviour {

	AnimationState animState;
	
	[SerializeField] private bool startOpen;

	// Use this for initialization
	void Start () {
		animState = animation["open_close"];
		if(startOpen)
			SetAtStart();
		else
			SetAtEnd();
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void Open()
	{
		this.SetAtEnd();
		// Plays backwards from the end toward the start.
		animState.speed = -1f;
		animation.Play();
	}
	
	public void Close()
	{
		this.SetAtStart();
		animState.speed = 1f;
		animation.Play();
	}
	
	
	private void SetAtStart()
	{
		SetOnTimeLine(0f);
	}
	
	private void SetAtEnd()
	{
		SetOnTimeLine(1f);
	}
	
	private void SetOnTimeLine(float normalizedTime)
	{
		// Play, set the time, sample and stop poses the lid at that time without animating.
		animation.Play();
		animState.normalizedTime = normalizedTime;
		animation.Sample();
		animation.Stop();
	}
}
