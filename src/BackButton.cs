/*
 * Releasing Escape, or a call to OnTouch, loads the driving game through
 * PandaBusLoader.LoadDrivingGame with true as its argument.
 */
using UnityEngine;

public class BackButton : MonoBehaviour
{
    void Start ()
    {
    }
    
    void Update ()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            OnTouch(null);
        }
    }

    void OnTouch(UnityInputDetectorTouch touch)   
    {
		PandaBusLoader.LoadDrivingGame(true);
    }
}
