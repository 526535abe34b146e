/*
 * Lets the player peel the bandage off the panda hand, drag it over the tire hole and watch it
 * stick. Awake records the scene position and parent before Minigame2Game.Start moves the bandage
 * under the hand anchor. The first drag restores that parent and dispatches BandageTaken. Touching
 * the collider named "hole" dispatches OnHoverHole, and the game answers with CoverHole. CoverHole
 * tweens the bandage back to the recorded spot and plays paste_bandage, then emits particles and
 * raises OnNextStep.
 */
using UnityEngine;

public class Bandage : DispatchingMonoBehaviour
{
	private Animation animation;
	private ParticleSystem particlesystem;
	
	private Drag drag;
	
	private Vector3 anchor;
	private Transform parent;
	
	private bool initialized = false;

	public delegate void OnBandageOver();
	public event OnBandageOver OnNextStep;
	
	// Attached on bandage Gameobject
    void Awake()
	{
		// All Awake calls run before any Start, so these values hold the scene placement from
		// before the bandage is parented to the hand anchor.
		anchor = transform.position;
		parent = transform.parent;
	}
    
    void Start()
	{
		Minigame2Game game = UnityObjectHelper.FindObjectByType<Minigame2Game>();
		animation = game.GetComponentInChildren<Animation>();
		particlesystem = gameObject.GetComponent<ParticleSystem>();
		drag = gameObject.GetComponent<Drag>();
    }
    
    // Update is called once per frame
    void Update()
	{

    }
	
	// Called by "Drag" component
	private void OnDragStart()
	{
		// Only the first drag restores the parent and dispatches BandageTaken; later drags fall
		// through.
		if(!initialized)
		{
			initialized = true;
			transform.parent = parent;
			DispatchMessage("BandageTaken");
		}
		
	}
	
	// Called by Collider
	private void OnTriggerEnter(Collider c)
	{
		if(c.name == "hole")
		{
			// Disabling the hole's collider means a second entry of the bandage cannot dispatch
			// OnHoverHole again.
			c.enabled = false;
			DispatchMessage("OnHoverHole");
		}
	}
	
	// Called by Game Logic
	public void CoverHole()
	{
		// Dragging stops first, so the finger cannot pull the bandage off the tween path to the
		// anchor.
		drag.enabled = false;
		iTweenParams animParams = new iTweenParams();
		
		animParams.easeType = iTween.EaseType.linear;
		animParams.time = 0.5f;
		animParams.position = anchor;
		
		
		animParams.onCompleteTarget = this.gameObject;
		animParams.onComplete = "SnapToAnchorComplete";
		iTween.MoveTo(this.gameObject,animParams.ToHash());
	}
	

	
	private void SnapToAnchorComplete()
	{	
		animation.clip = animation["paste_bandage"].clip;
		animation.Play();
		// The completion call waits for the clip's full length, so the particles and OnNextStep
		// come after paste_bandage ends.
		Invoke("CoverAnimationComplete",animation.clip.length);
	}
	
	private void PlayCoverFeedback()
	{
		particlesystem.Emit(15);
	}

	private void CoverAnimationComplete()
	{
		PlayCoverFeedback();
		OnNextStep();
	}
}
