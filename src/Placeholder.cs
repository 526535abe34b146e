/*
 * Marks a building slot of a set size and hides its marker renderer at Start; GetTransform returns
 * null before Start has cached it.
 */
using UnityEngine;

public class Placeholder : MonoBehaviour {

	private Transform ownTransform;

	[SerializeField]
	private Building.BuildingSize size;
	
	[SerializeField]
	private Renderer markerRenderer;

	// Use this for initialization
	void Start () {
		ownTransform = transform;
		markerRenderer.enabled = false;
	}

	public Transform GetTransform () {
		return ownTransform;
	}

	public Building.BuildingSize GetSize () {
		return size;
	}

}
