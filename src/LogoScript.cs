using UnityEngine;

public class LogoScript : MonoBehaviour
{
    //use this for animation and don't load the next scene by triggering an event
    //this is because of an edge case where the intro scene might be accidently
    //re-triggered when playing a demo

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// The isLoadingLevel check stops "Intro" from being requested again on the frames while it is
    /// already loading.
    /// </summary>
    void LateUpdate()
    {
        if (!this.animation.isPlaying && !Application.isLoadingLevel)
        {
            LoadMain();
        }
    }

    void LoadMain()
    {
        Application.LoadLevel("Intro");
    }
}
