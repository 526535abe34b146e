/*
 * Shows a bubble whose color is picked from three color ids by sprite name. It can also play its
 * sound while tweening to a local position over the length of that sound.
 */
using UnityEngine;

public class Bubble : DispatchingMonoBehaviour {

	#region ATTRIBUTES
	
	public enum ColorID { green, red, yellow, none }
	
	private Vector3 positionOnBus;
	private Vector3 scaleOnBus;
	
	private AudioSource sound;
	#endregion
	
	#region MONO
	void Awake () {
		sound = GetComponentInChildren<AudioSource>();
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	#endregion
	
	#region METHODS
	
	public void SetColor(ColorID colorID)
	{
		// The enum name, such as "red", is looked up as a sprite name in this object's own sprite
		// collection. The resulting id is set on the child named "Color", so each color id needs a
		// sprite with the same name.
		transform.Find("Color").GetComponent<tk2dSprite>().spriteId = GetComponent<tk2dSprite>().GetSpriteIdByName(colorID.ToString());
	}
	
	#endregion
	
	#region NOT USED
	public void Show(Vector3 position)
	{
		sound.Play();
		iTweenParams iTweenParams = new iTweenParams();
		iTweenParams.time = sound.clip.length;
		iTweenParams.position = position;
		iTweenParams.isLocal = true;
		iTween.MoveTo(gameObject, iTweenParams.ToHash());
	}
	#endregion
}
