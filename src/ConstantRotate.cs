using UnityEngine;



public class ConstantRotate : MonoBehaviour 
{
	public enum RotatingAxis {X, Y, Z}
	private AudioSource turningSound;
	public  RotatingAxis axis = RotatingAxis.Z;
	public  float speed = 1;
	private float increase;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Speed is in degrees per second. At a speed of 90 and 60 fps, each frame turns 1.5 degrees.
		increase = speed * Time.deltaTime;
		transform.Rotate (	axis == RotatingAxis.X ? increase:0,
							axis == RotatingAxis.Y ? increase:0,
							axis == RotatingAxis.Z ? increase:0);	
	}

	/// <summary>
	/// Returns the step applied in the most recent frame.
	/// </summary>
	public float GetIncrease(){
		return increase;
	}
}
