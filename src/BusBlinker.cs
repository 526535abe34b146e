/*
 * Flashes this texture plane every half second while the bus's last steer input passes 0.2 towards
 * this blinker's side, and hides it once steering returns.
 */
using UnityEngine;

public class BusBlinker : MonoBehaviour
{
public bool isLeft;
Car car;
bool blinking;
TexturePlane plane;
void Start()
{
	car = Bus.GetInstance().GetComponent<Car>();
	plane = GetComponent<TexturePlane>();
	Toggle(false);
}
void Update()
{
	
	bool blink = false;
	float steer = car.GetLastUsedSteerInput();
	if(steer < -0.2f && isLeft)
	{
		blink = true;
	}
	else if(steer > 0.2f && !isLeft)
	{
		blink = true;
	}
	
	if(blinking != blink)
	{
		if(!blink)
		{
			CancelInvoke();
			Toggle(false);
		}
		else
		{
			Blink();
		}
		blinking = blink;
		
	}
}
void Blink()
{
	// Visibility flips from the current alpha, and each call reschedules itself, so only
	// CancelInvoke stops the chain.
	Toggle(plane.color.a == 0);
	Invoke("Blink", 0.5f);
}
void Toggle(bool on)
{
	Color c = plane.color;
	c.a = on ? 1 : 0;
	plane.color = c;
}
}
