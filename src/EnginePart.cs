/*
 * Handles a loose engine part that the player throws toward its slot through PhysDrag. Letting go
 * gives it a random upward kick. When its trigger meets the collider named "position_" plus its
 * own name, it switches off both colliders and fades that placeholder. It then tweens onto the
 * slot at full engine scale and reports OnEnginePartPlaced with itself. Until then it is scaled so
 * that, at the drag depth, it looks on screen as big as it will on the engine.
 */
using UnityEngine;

public class EnginePart : DispatchingMonoBehaviour
{
	public EnginePlaceholder placeholder;
	Vector3 scaleOnEngine;
	
	bool first;
	PhysDrag drag;
	
	bool dragged = false;
	
	void Start ()
	{
		drag = GetComponent<PhysDrag>();
		scaleOnEngine = transform.localScale;
		// FitScaleOnDepth runs slightly later through Invoke and reads placeholder, so that field
		// must be assigned by then, either in the inspector or through RecordPositionOnEngine.
		Invoke("FitScaleOnDepth",0.0001f);
	}
	
    void Update ()
	{
    }
    
    void OnTriggerEnter(Collider collider)
	{
		// Slots match parts by name, so a part named gear only accepts a trigger named
		// position_gear. The check on its own collider stops a second match once placing has
		// begun.
		if(collider.gameObject.name == "position_"+gameObject.name && this.collider.enabled == true)
		{
			this.collider.enabled = false;
			
			EnginePlaceholder ep = collider.GetComponentInChildren<EnginePlaceholder>();
			collider.enabled = false;
			ep.Fadeout();
			
			Back(ep.transform.position);
		}
	}
    
	void OnTouch(UnityInputDetectorTouch touch)
	{		
		dragged = true;
    }
	
	void OnTouchReleaseAnywhere(UnityInputDetectorTouch touch) {
		if (dragged) {
			JumpOff(1f);
			dragged = false;
		}
	}

	private void OnBackAnimationOver()
	{
		DispatchMessage("OnEnginePartPlaced",this);
	}
	
	public void RecordPositionOnEngine(EnginePlaceholder placeholder)
	{
		this.placeholder = placeholder;
	}
	
	private void Back(Vector3 positionOnEngine)
	{
		collider.enabled = false;
		// Restores the scale saved in Start, undoing the depth scaling from FitScaleOnDepth.
		transform.localScale = scaleOnEngine;
		rigidbody.useGravity = false;
		rigidbody.isKinematic = true;
		
		GetComponent<PhysDrag>().enabled = false;
		
		iTweenParams tweenparams = new iTweenParams();
		
		tweenparams.position = positionOnEngine;
		tweenparams.time = 0.5f;
		tweenparams.onComplete = "OnBackAnimationOver";
		tweenparams.onCompleteTarget = gameObject;
		
		iTween.MoveTo(gameObject,tweenparams.ToHash());
	}

	private void JumpOff(float velocity) {
		// A random heading on the horizontal plane is added to up and normalised, which gives a
		// direction 45 degrees above the horizon. The velocity argument is then the speed change
		// in that direction.
		Quaternion quat = Quaternion.Euler(0,Random.Range(0f,360f),0);
		Matrix4x4 m = Matrix4x4.TRS(Vector3.zero,quat,Vector3.one);
		Vector3 vect = Vector3.Normalize(Vector3.up + m.MultiplyPoint3x4(Vector3.forward));
		rigidbody.AddForce(vect*velocity,ForceMode.VelocityChange);
	}
	
	private void FitScaleOnDepth()
	{
		float ep_distance = Vector3.Distance( placeholder.transform.position, Camera.mainCamera.transform.position );
		Vector3 dirToEP = Vector3.Normalize( placeholder.transform.position-Camera.mainCamera.transform.position);
		Vector3 target = GetComponent<PhysDrag>().GetTarget(dirToEP);
		float f_distance = Vector3.Distance(target,Camera.mainCamera.transform.position);
		// Ratio of drag depth to slot depth. For example, a slot 4 m from the camera and a drag
		// target 2 m along the same ray give 0.5, so the part is shown at half its engine scale
		// and matches on screen.
		float s_ratio = f_distance / ep_distance;
		Vector3 scale = s_ratio*scaleOnEngine;
		transform.localScale = scale;
	}
}
