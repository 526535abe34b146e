using UnityEngine;

public class AudioRandomPitch : MonoBehaviour
{
	private bool wasPlaying = false;
	
	public float minPitch = 0.9f;
	public float maxPitch = 1.1f;
	
	// Use this for initialization
	void Start()
	{
		Reset();
		wasPlaying = audio.isPlaying;
	}
	
	// Update is called once per frame
	void Update()
	{
		// The pitch is redrawn whenever the playing state flips, on start or stop, so each play
		// gets a new random value.
		if (audio.isPlaying != wasPlaying)
		{
			wasPlaying = audio.isPlaying;
			Reset();
		}
	}
	
	void Reset()
	{
		audio.pitch = UnityEngine.Random.Range(minPitch, maxPitch);
	}
}
