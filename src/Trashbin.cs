/*
 * When given a junk object, emits a burst of 20 particles, plays a sound, and destroys it. Its
 * child components are found in Start, so SwallowJunk must come after Start.
 */
using UnityEngine;

public class Trashbin : MonoBehaviour
{
	#region ATTRIBUTES
	
	private ParticleSystem particlesystem;
	private AudioSource sound;
	#endregion
	
	#region MONO

	// Use this for initialization
	void Start () 
	{
		particlesystem = GetComponentInChildren<ParticleSystem>();
		sound = GetComponentInChildren<AudioSource>();
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	#endregion
	
	#region METHODS
	
	public void SwallowJunk(Junk junk)
	{
		particlesystem.Emit(20);
		sound.Play();
		Destroy(junk.gameObject);
	}
	#endregion

}
