/*
 * Controls one foam patch through its sprite clips. Appear plays the appear clip and then emits
 * one particle every 1–2 s. Disappear plays the vanish clip, dispatches OnBubblesDisappear and
 * destroys the object.
 */
using UnityEngine;

public class Bubbles : DispatchingMonoBehaviour
{
	private tk2dAnimatedSprite animatedSprite;
	private ParticleSystem particleSystem;
	private float surface;
	private bool disappearing;
	// Use this for initialization
	void Awake()
	{
		animatedSprite = GetComponentInChildren<tk2dAnimatedSprite>();
		particleSystem = GetComponent<ParticleSystem>();
	}

	void Start()
	{
	}
	// Update is called once per frame
	void Update()
	{
	}

	public void Appear()
	{
		animatedSprite.Play(animatedSprite.GetClipIdByName("Appear"));
		// When the appear clip completes, the emission loop starts.
		animatedSprite.animationCompleteDelegate = StartRandomBubblesEmission;
	}

	public void Disappear()
	{
		disappearing = true;
		animatedSprite.Play(animatedSprite.GetClipIdByName("Disappear"));
		// Replacing the delegate means the end of this clip triggers SelfDestroy instead of
		// emission.
		animatedSprite.animationCompleteDelegate = SelfDestroy;
	}

	private void SelfDestroy(tk2dAnimatedSprite sprite, int clipId)
	{
		DispatchMessage("OnBubblesDisappear");
		Destroy(gameObject);
	}
	private void StartRandomBubblesEmission(tk2dAnimatedSprite sprite, int clipId)
	{
        
		RandomBubblesEmission();
	}

	private void RandomBubblesEmission()
	{
		// Each emission schedules the next one, so the loop runs until the object is destroyed,
		// which cancels pending Invoke calls.
		Invoke("EmitBubbles", Random.Range(1f, 2f));
	}

	private void EmitBubbles()
	{
		particleSystem.Emit(1);
		RandomBubblesEmission();
	}

	public bool isDisappearing
	{
		get { return disappearing; }
	}
}
