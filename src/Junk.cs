/*
 * Gives each piece of junk a touch-driven state machine. A touch on lying or bouncing junk marks
 * it picked. The next Update snaps it to the drag target and selects it. PhysDrag's max-speed
 * event turns a moved selection into a throw along the player's swipe. A landing throw bounces. If
 * it stays still for 0.5 s, it shrinks away and respawns where it started. Entering any trigger
 * except respawn_zone flies it into that trigger and dispatches OnJunkInTrash with itself.
 */
using UnityEngine;

public class Junk : DispatchingMonoBehaviour
{
    /// <summary>
    /// Passed to PhysDrag in Start as its maximum drag speed. This object also listens for
    /// PhysDrag's OnMaxSpeedReached.
    /// </summary>
    private const float THRESHOLD_DRAG_SPEED = 8f;
    private const float RESPAWN_DELAY = 0.5f;
    private PhysDrag dragScript;
    private UnityInputDetectorBehaviour touchScript;
    private ObjectThrower thrower;
    private int fingerid = -1;
	private const float DRAG_CHANGE = 3f;
	private const float ANGULAR_DRAG_CHANGE = 1.5f;
	/// <summary>
	/// Counts down only while bouncing junk stays still, and resets whenever it moves.
	/// </summary>
	private float respawnCountdown = RESPAWN_DELAY;
	
	private float defautDragValue;
	private float defautAngularDragValue;
	
	/// <summary>
	/// lying and bouncing accept a touch. picked lasts one Update. spawning is set while Despawn
	/// shrinks the junk.
	/// </summary>
	enum JunkState
	{
	    lying = 0,
		picked = 1,
		selected = 2,
        toss = 3,
		bouncing = 4,
        spawning = 5
	}
	private JunkState state = JunkState.lying;
	private Vector3 initialScale;
	private Vector3 initialPosition;
	/// <summary>
	/// Where PickUp placed the junk. OnMaxSpeedReached compares against it to tell a tap from a
	/// swipe.
	/// </summary>
	private Vector3 startingPosition;

	private Transform trashbin;
	
	private Vector3 distance,direction;
	
	private Vector3 lastPos;
	private AudioSource sound;
	// Use this for initialization
	void Awake()
	{
	    dragScript = GetComponent<PhysDrag>();
        touchScript = GetComponent<UnityInputDetectorBehaviour>();
		thrower = GetComponent<ObjectThrower>();
		defautDragValue = rigidbody.drag;
		defautAngularDragValue = rigidbody.angularDrag;
        sound = GetComponentInChildren<AudioSource>();
	}
	
	void Start ()
	{
	    dragScript.SetMaxDragSpeed(THRESHOLD_DRAG_SPEED);
	    dragScript.AddEventListener(gameObject);
		initialScale = transform.localScale;
		// JunksManager sets the placeholder position right after Instantiate, before Start runs,
		// so initialPosition is that placeholder and Respawn returns there.
		initialPosition = transform.position;
	}

	// Update is called once per frame
	void Update ()
	{
		// Only picked and bouncing need work each frame. The other states are driven by events.
		switch(state)
		{
		case JunkState.picked:
			PickUp();
			break;
		case JunkState.bouncing:
			AssertBouncing();
			break;
			
		}
	}

	void OnCollisionEnter()
	{
		if(state == JunkState.toss)
		{
			// Reactivating the drag lets the player grab the junk again while it bounces.
			state = JunkState.bouncing;
			dragScript.Activate();
			
		}
		else if(state == JunkState.selected)
		{
			// A selected junk that hits something is dropped back to lying.
			dragScript.Deactivate();
            state = JunkState.lying;
			dragScript.Activate();
		}
		//Increase drag so it doesn't behave weirdly if it collides with other junks
		rigidbody.drag = DRAG_CHANGE;
		rigidbody.angularDrag = ANGULAR_DRAG_CHANGE;
	}

	void OnCollisionStay()
	{
	}
	
    void OnTriggerEnter(Collider c)
    {
		// The name match is exact. Any other trigger is treated as the trash bin.
		if(c.name == "respawn_zone")
        {
            Despawn();
        }
        else
        {
            dragScript.Deactivate();
            // Disabling the collider stops further triggers and collisions, so one piece enters
            // the bin only once.
            collider.enabled = false;
            iTweenParams param = new iTweenParams();
            param.position = c.transform.position;
            // Position and rotation share one parameter set, so both tweens end at the same time;
            // the callback is cleared before the rotation, so only the move triggers OnJunkInTrash.
            param.rotation = new Vector3(360,180,180);
            param.time = 0.5f;
            param.onComplete = "OnJunkInTrash";
            param.onCompleteTarget = gameObject;
            iTween.MoveTo(gameObject, param.ToHash());
            param.onComplete = null;
            iTween.RotateTo(gameObject, param.ToHash());  
        }

    }
	void OnJunkInTrash()
    {
        DispatchMessage("OnJunkInTrash",this);
    }

	void OnTouch(UnityInputDetectorTouch touch)
	{
		// Touches on selected, tossed or respawning junk are ignored.
		if (state == JunkState.lying || state == JunkState.bouncing)
		{
			fingerid = touch.fingerId;
			state = JunkState.picked;
		}
	}
	void OnTouchReleaseAnywhere(UnityInputDetectorTouch touch)
    {
		if(state == JunkState.selected && fingerid == touch.fingerId)
		{
			fingerid = -1;
			state = JunkState.lying;
			ReleaseObject();
			// A velocity change equal to minus the velocity brings the junk to rest, so it drops
			// instead of keeping the drag's momentum.
			rigidbody.AddForce(-rigidbody.velocity, ForceMode.VelocityChange);
		}
    }

	void OnMaxSpeedReached()
	{
		// An exact zero means the max speed was reached without moving since PickUp, so it stays
		// selected. Any movement while selected counts as a toss.
		if((startingPosition - transform.position).magnitude == 0f)
		{
			state = JunkState.selected;
		}
		//This is toss
		else if(state == JunkState.selected)
		{
			dragScript.Deactivate();
			Toss();
		}
		
	}
	
	
	void Respawn()
	{
		state = JunkState.lying;
		touchScript.enabled = true;
		dragScript.Activate();
		ReleaseObject();
		// Restores the drag values raised by collisions and the scale that Despawn shrank to zero.
		rigidbody.drag = defautDragValue;
		rigidbody.angularDrag = defautAngularDragValue;
		transform.position = initialPosition;
        transform.localScale = initialScale;
	}
	
    public void SetTarget(Transform target)
    {
        trashbin = target;
    }

    public void DestroyTrash()
    {
        Destroy(gameObject);
    }

    private void PickUp()
    {
		//Reseting the drag and angular drag value when the junk is picked

        rigidbody.drag = defautDragValue;
        rigidbody.angularDrag = defautAngularDragValue;

        // The direction from the camera to the junk is handed to PhysDrag.GetTarget, which gives
        // the new position.
        var dis = Vector3.Normalize(transform.position - Camera.main.transform.position);
	    transform.position = dragScript.GetTarget(dis);
        sound.Play();
		startingPosition = transform.position;
        // From here the junk waits for OnMaxSpeedReached or a release.
        state = JunkState.selected;
    }

	private void AssertBouncing()
	{
	    if (!AssertJunkMoving())
	    {
	        respawnCountdown -= Time.deltaTime;
	        // The junk must stay still for a total of 0.5 s with no moving frame in between before
	        // it despawns.
	        if (respawnCountdown <= 0)
	        {
				// spawning stops AssertBouncing from calling Despawn again while the scale tween
				// runs.
				state = JunkState.spawning;
	            Despawn();
	        }
	    }
	    else
	    {
	        respawnCountdown = RESPAWN_DELAY;
	    }
	}

	private bool AssertJunkMoving()
	{
	    var result = Vector3.Distance(transform.position, lastPos);
        lastPos = transform.position;
        // lastPos is updated on every call, so this compares consecutive frames within
        // Approximately's tolerance.
        if (Mathf.Approximately(result, 0))
        {
            return false;
        }
        return true;
	}
	
	private void Toss()
	{
		state = JunkState.toss;
	
		lastPos = transform.position;
		
		//Take the position in the plane where the player released the object
		var dirX = Input.GetAxis("Mouse X");
		var dirY = Input.GetAxis("Mouse Y");
		var releasePoint = transform.position;
		// Example: dirX 1 and dirY 0 aim along +x. The vertical mouse axis maps to z.
		releasePoint = new Vector3(releasePoint.x+dirX, releasePoint.y, releasePoint.z+dirY);
        
        
		//Find the next point of trayectory that leads where the player released the object
		var dir = Vector3.Normalize(releasePoint  - transform.position);
		// The distance to the bin sets the throw's length, so it goes as far as the bin but along
		// the player's direction.
		var distance = Vector3.Distance(trashbin.position, transform.position);
		var nextPoint = transform.position + dir * distance;
		
		rigidbody.useGravity = true;
		rigidbody.isKinematic = false;
		// ObjectThrower pushes the rigidbody toward this point until it collides.
		thrower.ThrowAt(nextPoint);
		
	}

	private void ReleaseObject()
	{
        rigidbody.useGravity = true;
		rigidbody.isKinematic = false;
	}

	private void Despawn()
	{
        // Stops motion and touch, scales the junk to zero over 0.5 s, then calls Respawn.
        rigidbody.Sleep();
        touchScript.enabled = false;
        iTweenParams param = new iTweenParams();
        param.position = Vector3.zero;
        param.time = RESPAWN_DELAY;
        param.easeType = iTween.EaseType.linear;
        param.onCompleteTarget = gameObject;
        param.onComplete = "Respawn";
        iTween.ScaleTo(gameObject,param.ToHash());
	}
}
