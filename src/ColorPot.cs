using UnityEngine;

[RequireComponent(typeof(UnityInputDetectorBehaviour))]
public class ColorPot : DispatchingMonoBehaviour
{
	
	#region CONSTANTS
	private float RISE_HEIGHT = 0.2f;
	#endregion
	#region ATTRIBUTES
	
	private Vector3 initialPosition;
	public Texture brush;
	public bool erase = false;
	
	private bool selected = false;
	
	private AudioSource sound;
	#endregion
	
	#region MONO

	// Use this for initialization
	void Awake()
	{
		sound = GetComponentInChildren<AudioSource>();
	}
	
	void Start () 
	{
		initialPosition = transform.position;
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	/// <summary>
	/// since there is several pots, we require to not select every pot touched
	/// in one same time, so selected control this feature.
	/// Depending on erase, the pot dispatches OnErasingSelected or
	/// OnPaintingSelected with its brush, and then OnPotSelect
	/// </summary>
	private void OnTouch(UnityInputDetectorTouch touch)
	{
		// A pot that is already selected ignores further touches until Unselect clears the flag.
		if (!selected)
		{
			if (erase)
				DispatchMessage("OnErasingSelected", brush);
			else
				DispatchMessage("OnPaintingSelected", brush);	
			
			DispatchMessage("OnPotSelect", this);
		}
	}
	#endregion
	#region METHODS
	/// <summary>
	/// turns the collider of the object off
	/// </summary>
	public void Deactivate()
	{
		transform.collider.enabled = false;
	}
	
	public void Activate()
	{
		transform.collider.enabled = true;
	}
	
	/// <summary>
	/// plays sound
	/// </summary>
	public void PlaySound()
	{
		sound.Play();
	}

	/// <summary>
	/// beginning of a selection tween, using the constant "RISE_HEIGHT"
	/// </summary>
	public void Select()
	{
		selected = true;
		iTweenParams iTweenParams = new iTweenParams();
		iTweenParams.time = 0.25f;
		// The rise is along z, by RISE_HEIGHT.
		iTweenParams.amount = new Vector3(0, 0, RISE_HEIGHT);
		
		iTween.MoveAdd(gameObject, iTweenParams.ToHash());
	}
	
	/// <summary>
	/// moves the pot back to its initial position
	/// </summary>
	public void Unselect()
	{
		selected = false;
		iTweenParams iTweenParams = new iTweenParams();
		// The duration scales with distance from the start, measured on y. At a y offset equal to
		// RISE_HEIGHT it is 0.25 s, the same as Select.
		iTweenParams.time = (transform.position.y-initialPosition.y) * 0.25f / RISE_HEIGHT;

		iTweenParams.position = initialPosition;
		iTween.MoveTo(gameObject, iTweenParams.ToHash());
	}
	
	
	/// <summary>
	/// beginning of the hop!
	/// </summary>	
	public void Jump(float time)
	{
		iTweenParams iTweenParams = new iTweenParams();
		iTweenParams.time = time;
		
		iTweenParams.amount = new Vector3(0, 0, 0.4f);
		iTweenParams.easeType = iTween.EaseType.linear;
		iTweenParams.onComplete = "OnPotJump";
		iTweenParams.onCompleteTarget = gameObject;
		// The pot passes itself along, so OnPotJump forwards it to listeners.
		iTweenParams.onCompleteParams = this;
		
		iTween.PunchPosition(gameObject, iTweenParams.ToHash());
	}
	
	/// <summary>
	/// called when the jump ends
	/// </summary>
	private void OnPotJump(ColorPot pot)
	{
		DispatchMessage("OnPotJump", pot);
	}
	#endregion
}
