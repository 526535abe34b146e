using UnityEngine;

public class Pipe : DispatchingMonoBehaviour {
	#region VARIABLES
	//nada aqui, si
	#endregion
	
	#region MONO
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	#endregion	
	#region METHODS
	/// <summary>
	/// conecta la pipo
	/// </summary>
	public float ConnectUp()
	{
		animation.clip = animation["pipe_in"].clip;
		animation.Play();
		// The clip length is returned so callers can wait for the plug-in animation to finish.
		return animation.clip.length;
	}
	
	/// <summary>
	/// empieza a llenar de gas
	/// </summary>
	public void Filling()
	{
		animation.clip = animation["gasoline"].clip;
		animation.Play();
		// pipe_open is blended over the gasoline clip, not played in its place.
		animation.Blend("pipe_open");
	}
	
	/// <summary>
	/// deja de llenarlo
	/// </summary>
	public void StopFilling()
	{
		AnimationClip clip = animation["pipe_close"].clip;
		// The close clip is replayed only if it is not the current clip, so repeated releases
		// don't restart it.
		if (animation.clip != clip)
		{
			animation.clip = clip;
			animation.Play();
		}
	}
	
	public void Dispose()
	{
		animation.clip = animation["pipe_out"].clip;
		animation.Play();
	}
	#endregion	
}
