using UnityEngine;

/// <summary>
/// Pushes a rigidbody along a straight line toward a target with a sine-shaped height arc, until
/// the first collision.
/// </summary>
public class ObjectThrower : MonoBehaviour
{
	
	public float speed;
    public float peak;
    private Vector3 startingPosition;
    private Vector3 targetPosition;
	private float totalDistance;
	private Vector3 direction;
	private float moveDistance;
    private Vector3 moveDir = Vector3.zero;
    private float elapsedTime;
    private bool collided;
    private bool threw;
	// Use this for initialization
	void Start()
	{

	}
	
	// Update is called once per frame
	void Update()
	{
		
	}

    void FixedUpdate()
    {
        
        if (threw && !collided)
        {
            ProcessNextTarget();
            var targetPosition = transform.position + moveDir * moveDistance;
            MoveToNextPoint(targetPosition);
        }
    }

    public void ThrowAt(Vector3 target)
    {
        PrepareToThrow(target);
        threw = true;
    }
	
	
	private void PrepareToThrow(Vector3 target)
	{
	    collided = false;
		threw = false;
	    elapsedTime = 0f;
		startingPosition = transform.position;
		targetPosition = target;
		totalDistance = Vector3.Distance(startingPosition, targetPosition);
		direction = Vector3.Normalize(targetPosition - transform.position);
	}
	
	private float GetDistanceBySpeed()
	{
        
	    elapsedTime += Time.fixedDeltaTime;
		// Distance grows linearly with time since the throw: at speed 5 after 0.4s it is 2 units
		// along the line.
		return speed*elapsedTime;
	}
	
	private void ProcessNextTarget()
	{
		
	    //Calculate a vector from the current position plus the distance that moved since the last position update
	    var pos = startingPosition + (direction*GetDistanceBySpeed());
        
		//The percentage of trayectory
	    var normDis = Mathf.Clamp01(Vector3.Distance(startingPosition, pos) / totalDistance);
        
	    // At or past the end of the line the last direction is kept, so the object keeps going
	    // until it collides.
	    if (normDis < 1)
	    {
			//Takes the percentage and find this position on a sin curve
	        var rad = normDis*Mathf.PI;
	        // The height is zero at both ends and reaches peak at the midpoint, e.g. at 50% the
	        // offset equals peak.
	        var heightOffset = Mathf.Sin(rad)*peak;
	        var finalY = new Vector3(pos.x, pos.y + heightOffset, pos.z);
            moveDir = Vector3.Normalize(finalY - transform.position);
            moveDistance = Vector3.Distance(transform.position, finalY);
        }
	}
	
	private void MoveToNextPoint(Vector3 targetPosition)
	{
		//gets speed to reach target in 1 frame
	    var speedToReach = (1f/Time.fixedDeltaTime)*Vector3.Distance(transform.position, targetPosition);
        var dir = Vector3.Normalize(targetPosition - transform.position);
        var velocity = speedToReach * dir; 
        // A velocity change sets the velocity exactly, ignoring mass, so the body covers the gap
        // in one physics step.
        rigidbody.AddForce(velocity - rigidbody.velocity, ForceMode.VelocityChange);
	}

    void OnCollisionEnter()
    {
        collided = true;
    }
}
