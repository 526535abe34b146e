/*
 * Re-raises touches on this object as a parameterless onTouch event, reached through a singleton
 * set in Awake; the inside camera subscribes to start looking back.
 */
using UnityEngine;

public class BusMirror : MonoBehaviour
{
public delegate void OnTouchHandler();
public event OnTouchHandler onTouch;

static BusMirror instance;
void Awake()
{
	instance = this;
}
public static BusMirror GetInstance()
{
	return instance;
}
void Start()
{
	
}
void Update()
{
	
}
void OnTouch(UnityInputDetectorTouch touch)
{
	if(onTouch != null)
		onTouch();
}

}
