/*
 * Holds one waiting animal inside the bus. Claim stores it, Release clears it, and a null from
 * GetAnimal tells SeatingGameDrag the spot is free.
 */
using UnityEngine;

public class SeatingGameWaitingSpot : MonoBehaviour {

	DrivingGameAnimal animal;
	Transform ownTransform;
	
	void Awake () {
		ownTransform = transform;
	}
	
	void Start () {
	}
	
	public DrivingGameAnimal GetAnimal () {
		return animal;
	}

	public void Claim (DrivingGameAnimal _animal) {
		animal = _animal;
	}

	public Transform GetTransform () {
		return ownTransform;
	}

	public void Release () {
		animal = null;
	}

	void Update () {
	}
}
