using UnityEngine;

public class BusBrakeLight : MonoBehaviour
{
TexturePlane plane;
float lastSpeed;
Car car;
void Start()
{
	plane = GetComponent<TexturePlane>();
	car = Bus.GetInstance().GetComponent<Car>();
}
void Update()
{
	// The light shows on any frame whose speed dropped since the last one.
	if(car.GetVelocity() < lastSpeed)
	{
		plane.color.a = 1;
	}
	else
	{
		plane.color.a = 0;
	}
	 	
	lastSpeed = car.GetVelocity();	
}
}
