/*
 * Lets one finger drive the child Brush and forwards the Brush's clean events to its own
 * listeners, turning particles on or off as it does. OnTouch records the finger. Moves by that
 * finger set the spin from the horizontal mouse axis. Releasing it adds to the spin and forgets
 * the finger.
 */
using UnityEngine;

public class BrushController : DispatchingMonoBehaviour
{
    private Brush brush;
	private ParticleSystem particleSystem;
    /// <summary>
    /// -1 means no finger is tracked. Only the finger recorded in OnTouch affects the brush.
    /// </summary>
    private int fingerid = -1;
	// Use this for initialization
	void Awake ()
	{
	    brush = GetComponentInChildren<Brush>();
        // Registers this object so the Brush's OnCleanStart and OnCleanStop reach the handlers
        // below.
        brush.AddEventListener(gameObject);
		particleSystem = GetComponentInChildren<ParticleSystem>();
	}
	
	void Start ()
	{
	
	}

	// Update is called once per frame
	void Update ()
	{
	
	}

    void OnTouch(UnityInputDetectorTouch touch)
    {
        fingerid = touch.fingerId;
       
    }
    void OnTouchMove(UnityInputDetectorTouch touch)
    {
         
        if (fingerid == touch.fingerId)
        {
            AlterSpinAcceleration();
        }
    }

    void OnTouchReleaseAnywhere(UnityInputDetectorTouch touch)
    {
       
        if (fingerid == touch.fingerId)
        {
            Release();
        }   
    }

	void OnCleanStop()
	{
		particleSystem.Stop();
		DispatchMessage("OnCleanStop");
	}
	void OnCleanStart()
	{
		particleSystem.Play();
		DispatchMessage("OnCleanStart");
	}

    public void ActivateBrush()
    {
    	brush.Activate();
    }
    public void DeactivateBrush()
    {
    	brush.Deactivate();
        // Disabling touch input and the collider stops any further touches.
        // BrushesManager.InitStep turns the collider back on.
        GetComponent<UnityInputDetectorBehaviour>().enabled = false;
        collider.enabled = false;
    }

    private void Release()
    {
        // Release adds to the current speed, while a move replaces it.
        SpeedUpSpinning();
        fingerid = -1;
    }

    private void SpeedUpSpinning()
    {
        var velocity = Input.GetAxis("Mouse X");
        brush.SpeedUp(velocity);
    }

    private void AlterSpinAcceleration()
    {
        var velocity = Input.GetAxis("Mouse X");
        brush.AlterSpinAcceleration(velocity);
    }
}
