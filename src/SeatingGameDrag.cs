/*
 * Controls one animal in the seating minigame, with state shared across all animals through
 * statics: the instance list, the inBus count and the animalExited flag. When a seating round
 * starts, an animal waiting at the active stop walks into the first free waiting spot. An animal
 * already in the bus may leave, at most one per round. While the animal is waiting for a seat, a
 * touch drags it over a plane clamped to the bus's drag area. Releasing over a free seat, or
 * clicking one, seats it. Save and Load persist the seated animals under numbered keys.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(DrivingGameAnimal))]
[RequireComponent(typeof(UnityInputDetectorBehaviour))]
public class SeatingGameDrag : MonoBehaviour {

	private const float easeToFingerTime = 0.25f;

	int fingerId = -1;

	DrivingGameAnimal animal;

	SeatingCamera seatingCamera;
	BoxCollider seatingGameDragArea;
	Transform seatingGameDragAreaTransform;
	Bus bus;
	Vector3 moveToFingerSpeed = Vector3.zero;
	Transform ownTransform;

	int insideItemsCollisionMask;

	bool seatingGameActive = false;

	SeatingGameWaitingSpot waitingSpot;

	/// <summary>
	/// Shared by all instances; raised as animals enter or are loaded, lowered on exit, and zeroed
	/// by Load and by OnDestroy.
	/// </summary>
	static int inBus; // number of animals

	float origColliderHeight;
	BoxCollider ownCollider;
	/// <summary>
	/// Created by the first Awake and kept across scenes as a static; OnDestroy removes each
	/// instance.
	/// </summary>
	static List<SeatingGameDrag> instances;

	AudioSource sound;
	DrivingGameAnimalGraphic graphic;
	DrivingGameAnimalAudio audio;

	/// <summary>
	/// Allows at most one seated animal to leave per round; OnSeatingGameEnded clears it.
	/// </summary>
	static bool animalExited = false;

	Plane currentDragPlane;
	Vector3 touchOffset;

	void Awake () {
		if (instances == null) {
			instances = new List<SeatingGameDrag>();
		}
		instances.Add(this);

		sound = transform.Find("pickup_sound").audio;
		graphic = GetComponent<DrivingGameAnimalGraphic>();
		audio = GetComponent<DrivingGameAnimalAudio>();
	}
	
	void Start () {
		Minigame1Seating.GetInstance().onSeatingGameStarted += OnSeatingGameStarted;
		Minigame1Seating.GetInstance().onSeatingGameEnded += OnSeatingGameEnded;
		insideItemsCollisionMask = 1 << LayerMask.NameToLayer("insideitems");
		ownTransform = transform;
		bus = Bus.GetInstance();
		seatingCamera = bus.seatingCamera;
		seatingGameDragArea = bus.GetSeatingGameDragArea() as BoxCollider;
		seatingGameDragAreaTransform = seatingGameDragArea.transform;
		animal = GetComponent<DrivingGameAnimal>();
		ownCollider = collider as BoxCollider;
		// Kept so the InBus state can undo the tall collider set while floating.
		origColliderHeight = ownCollider.extents.y;
		StopSituation.onBusDrivingInAny += OnBusDrivingInAny;
	}

	void OnBusDrivingInAny(StopSituation situation) {
		if (situation.GetSituationType() != StopSituation.SituationType.BusStop) return;
		BusStopAnimalSpot animalSpot = animal.GetClaimedBusStopSpot();
		// Cheers only when the animal's claimed spot belongs to the stop whose situation is
		// driving in.
		if (animalSpot != null && animalSpot.GetBusStop().HasStopSituation(situation)) {
			graphic.Cheer(true);
			audio.Cheer();
		}
	}

	void OnSeatingGameStarted () {

		DrivingGameAnimal.State state = animal.GetState();
		switch(state) {

			case DrivingGameAnimal.State.WaitingForBus:
				BusStopAnimalSpot busStopAnimalSpot = animal.GetClaimedBusStopSpot();
				if (busStopAnimalSpot == null) return; // animal already sits in bus
				// Only animals at a stop that is currently in a situation take part.
				if (!busStopAnimalSpot.GetBusStop().IsInSituation()) {
					return;
				}
				SeatingGameWaitingSpot[] seatingGameWaitingSpots = bus.GetSeatingGameWaitSpots();
				// The first spot with no animal is used, and inBus counts one per animal that got
				// a spot; with no free spot the animal stays out.
				foreach(SeatingGameWaitingSpot spot in seatingGameWaitingSpots) {
					if (spot.GetAnimal() == null) {
						Vector3 dynamicWalkInSpot = bus.GetSeatingWalkInSpot().position;
						animal.WalkIntoBusAndWait(dynamicWalkInSpot, spot);
						animal.onAnimalStateChanged += OnAnimalStateChange;
						inBus ++;
						break;
					}
				}
				// Subscribed even when no waiting spot was free, so a click can still seat an
				// animal that is waiting or floating; once only, however many rounds are played.
				Seat.onAnySeatClick -= OnSeatClicked;
				// Removing before adding keeps exactly one subscription per animal.
				Seat.onAnySeatClick += OnSeatClicked;
				ownCollider.enabled = true;
				break;

			case DrivingGameAnimal.State.InBus:
				Debug.Log("OnSeatingGameStarted " + animalExited + " " + inBus + " " + bus.GetSeats().Count);
				if (!animalExited) {
					bool doExit = false;

					// A 50 percent chance to leave.
					doExit = (Random.Range(0f, 100f) > 50f);

					// A full bus, where inBus reaches the seat count, forces an exit so room is
					// made.
					if (inBus >= bus.GetSeats().Count) {
						doExit = true;
					}
					Debug.Log("doExit " + doExit);
					if (doExit) {
						animalExited = true;
						// The leaving animal walks past the first waiting spot to the walk-out
						// spot.
						Vector3 walkSpot = bus.GetSeatingGameWaitSpots()[0].GetTransform().position;
						Vector3 exitSpot = bus.GetSeatingWalkOutSpot().position;
						animal.WalkOutOfBusAndDisappear(walkSpot, exitSpot);
						inBus --;
					}
				}
				// Seated animals cannot be touched during the round.
				ownCollider.enabled = false;
				break;

		}
	}

	void OnSeatClicked(Seat seat) {
		// Occupied seats are ignored. Every subscribed animal gets the click, and only those that
		// are Floating or WaitingForSeat drop into it.
		if (seat.GetAnimal() != null) return;
		switch(animal.GetState()) {

			case DrivingGameAnimal.State.Floating:
			case DrivingGameAnimal.State.WaitingForSeat:
				DropToSeat(seat);
				break;

		}
	}

	void OnAnimalStateChange(DrivingGameAnimal animal) {
		// The parameter is the animal whose state changed and shadows the field of the same name.
		BoxCollider animalCol = animal.collider as BoxCollider;
		switch(animal.GetState()) {

			case DrivingGameAnimal.State.WaitingForSeat:
				seatingGameActive = true;
				break;

			case DrivingGameAnimal.State.Floating:
				// Stretches the collider's half-height to 999 while floating; the InBus case
				// restores the saved height.
				ownCollider.extents = Vector3Helper.ModifyY(ownCollider.extents, 999f);
				break;

			case DrivingGameAnimal.State.InBus:
				ownCollider.extents = Vector3Helper.ModifyY(ownCollider.extents, origColliderHeight);
				animal.onAnimalStateChanged -= OnAnimalStateChange;
				ownCollider.enabled = false;
				break;

		}
	}

	void OnSeatingGameEnded () {
		animalExited = false;
	}
	
	public DrivingGameAnimal GetAnimal () {
		return animal;
	}

	void OnTouch(UnityInputDetectorTouch touch) {
		// Touches count only between reaching WaitingForSeat and DropToSeat.
		if (!seatingGameActive) return;
		switch(animal.GetState()) {

			case DrivingGameAnimal.State.FallingToSeat:
			case DrivingGameAnimal.State.FallingToWait:
				return;

			default:
				Debug.Log("touch animal");
				fingerId = touch.fingerId;
				sound.Play();

				Transform dragAreaTransform = seatingGameDragAreaTransform;
				Vector3 localTouch = dragAreaTransform.InverseTransformPoint(touch.worldPosition);

				this.touchOffset = touch.worldPosition - ownTransform.position;
				// The drag plane faces the drag area's up axis at the touched height, and
				// touchOffset keeps the grabbed point under the finger.
				currentDragPlane = new Plane(dragAreaTransform.up, dragAreaTransform.position + dragAreaTransform.up * localTouch.y);
				moveToFingerSpeed = Vector3.zero;
				break;
		}
	}

	Vector3 RayCastFloorPlane() {
		Ray ray = seatingCamera.GetCamera().ScreenPointToRay(Input.mousePosition);

		float d = 0f;
		// The ray runs from the seating camera through Input.mousePosition, not through the stored
		// finger.
		currentDragPlane.Raycast(ray, out d);
		return ray.GetPoint(d);
	}

	void OnTouchReleaseAnywhere(UnityInputDetectorTouch touch) {
		if (!seatingGameActive) return;
		if (fingerId != touch.fingerId) return;
		fingerId = -1;
		
		// Searches a 0.15 m sphere around the animal. The first collider carrying a free Seat
		// wins; any other candidate is reset to null, so bestSeat stays null when no free seat is
		// near.
		Collider[] hoveredObjects = Physics.OverlapSphere(transform.position, 0.15f);
		Seat bestSeat = null;
		foreach(Collider col in hoveredObjects) {
			bestSeat = col.GetComponent<Seat>();
			if (bestSeat != null && bestSeat.GetAnimal() == null) {
				break;
			} else {
				bestSeat = null;
			}
		}
		// With no free seat in reach nothing happens here, and the animal stays where it was
		// released.
		if (bestSeat != null) {

			DropToSeat(bestSeat);

		} else {
			
		}
	}

	void DropToSeat(Seat seat) {
		seatingGameActive = false;
		animal.SitInBus(seat, false);
		audio.Cheer();	
	}

	void Update () {
		if (!seatingGameActive) return;

		if (fingerId > -1) {
			Vector3 worldTouchPosition = RayCastFloorPlane();

			// Points 5.2 units or more beyond the camera along z are skipped, so the animal keeps
			// its last position this frame.
			if (worldTouchPosition.z - seatingCamera.transform.position.z >= 5.2f) return;

			Vector3 localTouchPosition = seatingGameDragArea.transform.InverseTransformPoint(worldTouchPosition);
			// Clamps x and z to the box in its local space and leaves y as hit. For example,
			// center.x 0, extents.x 1 and a local x of 1.4 clamp to 1.
			localTouchPosition.x = Mathf.Clamp(localTouchPosition.x, seatingGameDragArea.center.x - seatingGameDragArea.extents.x, seatingGameDragArea.center.x + seatingGameDragArea.extents.x);
			localTouchPosition.z = Mathf.Clamp(localTouchPosition.z, seatingGameDragArea.center.z - seatingGameDragArea.extents.z, seatingGameDragArea.center.z + seatingGameDragArea.extents.z);
			worldTouchPosition = seatingGameDragArea.transform.TransformPoint(localTouchPosition);

			// Subtracting the grab offset keeps the same point of the animal under the finger.
			worldTouchPosition -= touchOffset;
			animal.FloatAt(worldTouchPosition); 
		}
	}

	void OnDestroy () {
		instances.Remove(this);
		// Destroying any instance resets the shared counters for every animal.
		animalExited = false;
		inBus = 0;
	}

	public static void Load () {
		inBus = 0;
		// Reads animal0, animal1 and so on until the first missing key. Each record is rebuilt
		// from the pool, seated by id and counted in inBus.
		for(int i = 0; i < int.MaxValue; i ++) {
			Hashtable savedAnimal = SaveGame.Load("animal" + i);
			if (savedAnimal != null) {
				int seatId = (int)savedAnimal["seat"];
				int typeId = (int)savedAnimal["type"];
				int groupId = (int)savedAnimal["group"];
				DrivingGameAnimal animal = DrivingGameAnimalPool.GetAnimal(typeId, groupId);
				Seat seat = Seat.GetById(seatId);
				inBus ++;
				animal.SitInBus(seat, true);
			} else {
				break;
			}
		}
	}
	/// <summary>
	/// Writes consecutive indices from 0 for seated animals only, and clears the next index so that
	/// Load stops there, past entries left over from an earlier save.
	/// </summary>
	public static void Save () {
		int index = 0;
		foreach(SeatingGameDrag dragScript in instances) {
			DrivingGameAnimal animal = dragScript.animal;
			// Animals not in the bus are skipped without using an index, so the keys stay
			// consecutive.
			if (animal.GetState() == DrivingGameAnimal.State.InBus) {
				Hashtable savedAnimal = new Hashtable();
				savedAnimal["seat"] = animal.GetClaimedSeat().GetId();
				savedAnimal["type"] = animal.typeId;
				savedAnimal["group"] = animal.poolGroup;
				SaveGame.Save("animal" + index, savedAnimal);
				index ++;
			}
		}
		SaveGame.Clear("animal" + index);
	}

}
