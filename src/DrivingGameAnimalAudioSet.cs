using UnityEngine;

/// <summary>
/// just a collection of sounds, that are triggered on events such as animal state change.
/// </summary>
public class DrivingGameAnimalAudioSet : MonoBehaviour {
    
    /// <summary>
    /// Each field must be assigned, because playing a null source throws.
    /// </summary>
    public AudioSource happy;
    public AudioSource walk;
    public AudioSource curious;
    public AudioSource sad;
    public AudioSource cheer;
    public AudioSource bye;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
