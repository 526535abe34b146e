/*
 * Spins its object every frame about the chosen local axis, at a speed fixed in Start.
 */
using UnityEngine;

public class WindMill : MonoBehaviour {

	#region VARIABLES
	
	/// <summary>
	/// Public Variables
	/// </summary>
	public float rotateSpeed;
	
	/// <summary>
	/// Private Variables
	/// </summary>
	private float speed; 
	private float startAngle;
	
	private Transform _transform;
	private float increase;
	
	#endregion
	
	#region PUBLIC_VARIABLES
	public RotationAxis rotationAxis = RotationAxis.AlongY;
	#endregion
	
	#region MONO
	void Start () 
	{
		_transform = transform;
		// Random.Range with int arguments excludes the max, so the factor is 1, 2 or 3. With
		// rotateSpeed 30, the rate is 30, 60 or 90 degrees per second.
		speed = Random.Range(1, 4);
		speed *= rotateSpeed;
		// startAngle is set here but never used.
		startAngle = Random.Range(0f, 360f);
	}

	void Update () 
	{
		WindMillSpinning();		
	}
	#endregion
	
	#region METHODS
	void WindMillSpinning()
	{
		switch (rotationAxis)
		{
		case RotationAxis.AlongX:
				increase = speed*Time.deltaTime;
				_transform.Rotate(increase, 0, 0);
				break;
			
		case RotationAxis.AlongY:
				increase = speed*Time.deltaTime;
				_transform.Rotate(0, increase, 0);
				break;
			
		case RotationAxis.AlongZ:
				increase = speed*Time.deltaTime;
				_transform.Rotate(0, 0, increase);
				break;
				
		// Any other axis value leaves the object still.
		default:
				break;
		}
	}
	#endregion
}
