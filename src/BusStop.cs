/*
 * Runs one bus stop: it waits hidden 5000 units above its place until its patch becomes active,
 * then shows itself and puts animals on its spots, and when the patch goes inactive it calls
 * MakeAvailable on any animal still at them. It listens to each of its stop situations; the one
 * the bus drives into switches the others off, and stopping there starts the seating minigame.
 * When that game ends, the situation is released and surplus animals at other active stops are
 * returned. A static list of live stops serves that cleanup.
 */
using UnityEngine;
using System.Collections.Generic;

public class BusStop : MonoBehaviour {

    Transform ownTransform;
    Transform busTransform;

    [SerializeField]
    public Patch patch;

    public Transform drivingDirection;

    Vector3 visiblePosition;
    Vector3 invisiblePosition;

    public delegate void OnBusDrivingInHandler(BusStop busStop);
    public event OnBusDrivingInHandler onBusDrivingIn;

    public const int maxAnimalsForPickup = 1;

    List<BusStopAnimalSpot> animalSpots;

    StopSituation stopSituation;

    bool inSituation = false;

    /// <summary>
    /// Filled in Awake in creation order and trimmed in OnDestroy; DeleteTooManyOnOtherStops walks
    /// it in that order.
    /// </summary>
    static List<BusStop> instances;

    void Awake() {
        if(instances == null) {
            instances = new List<BusStop>();
        }

        instances.Add(this);
    }

    public Patch GetPatch() {
        return patch;
    }

    public bool HasStopSituation(StopSituation situation) {

        for(int i = 0; i < situations.Length; i++) {
            if(situations[i] == situation) {
                return true;
            }
        }

        return false;
    }

    // Use this for initialization
    void Start() {
        // Each situation is switched on and wired to this stop; the handlers get the situation
        // that raised the event.
        foreach(StopSituation situation in situations) {
            situation.Toggle(true);
            situation.onBusDrivingIn += OnBusDrivingIn;
            situation.onBusStopped += OnBusStopped;
            situation.onBusTouch += OnBusTouch;

        }

        animalSpots = new List<BusStopAnimalSpot>(GetComponentsInChildren<BusStopAnimalSpot>());
        busTransform = Bus.GetInstance().GetTransform();
        ownTransform = transform;
        visiblePosition = ownTransform.localPosition;
        // Moving the stop far up hides it without disabling it; OnPatchActiveChange moves it back
        // on activation.
        invisiblePosition = visiblePosition + new Vector3(0, 5000, 0);
        ownTransform.localPosition = invisiblePosition;
        patch.onActiveChange += OnPatchActiveChange;

        // Every stop subscribes to the one seating game, so inSituation marks the stop that
        // started it.
        Minigame1Seating.GetInstance().onSeatingGameStarted += OnSeatingGameStarted;
        Minigame1Seating.GetInstance().onSeatingGameEnded += OnSeatingGameEnded;
    }

    void OnBusDrivingIn(StopSituation situation) {
        foreach(StopSituation otherSituation in situations) {
            if(otherSituation != situation) {
                otherSituation.Toggle(false);
            }
        }

        // Kept so OnSeatingGameEnded can release the same situation.
        stopSituation = situation;

        // notify listeners - they want to play out animations
        if(onBusDrivingIn != null) {
            onBusDrivingIn(this);
        }
    }

    void OnBusStopped(StopSituation situation) {
        inSituation = true;
        Minigame1Seating.GetInstance().StartGame(this);
    }

    void OnSeatingGameStarted() {
    }

    void OnSeatingGameEnded() {
        if(inSituation) {
            inSituation = false;
            stopSituation.Release();
            DeleteTooManyOnOtherStops();
        }

    }

    /// <summary>
    /// Walks the stop list until it meets this stop or the first stop not activated, whichever
    /// comes first, so only active stops listed ahead of this one are trimmed; for each, free bus
    /// seats are counted and animals waiting there beyond that number are made available. Example:
    /// 4 seats with 3 taken leaves 1; a stop with 2 waiting animals goes to 0, then -1, and the
    /// second animal is returned.
    /// </summary>
    void DeleteTooManyOnOtherStops() {
        foreach(BusStop busStop in instances) {
            if(busStop == this) {
                // we only want to clean out the other stops
                // if we are already active
                return;
            }

            if(!busStop.activated) {
                return;
            }

            // Seats are recounted for every stop, so the free count starts fresh for each one.
            List<Seat> seats = Bus.GetInstance().GetSeats();   
            int seatsWithAnimal = 0;
            foreach(Seat seat in seats) {
                if(seat.GetAnimal() != null) {
                    seatsWithAnimal++;
                }
            }

            int seatsAvailableForNew = seats.Count - seatsWithAnimal;

            foreach(BusStopAnimalSpot spot in busStop.animalSpots) {

                if(spot.GetAnimal() != null) {
                    seatsAvailableForNew--;
                    if(seatsAvailableForNew < 0)
                        spot.GetAnimal().MakeAvailable();
                }


            }
        }
    }

    void OnBusTouch(StopSituation situationIn) {
        foreach(StopSituation situation in situations) {
            if(situation != situationIn) {
                situation.Toggle(false);
            }
        }
    }

    bool activated = false;

    void OnPatchActiveChange(Patch patch, bool active) {

        if(!active) {
            DrivingGameAnimal animal;
            foreach(BusStopAnimalSpot busStopSpot in animalSpots) {
                animal = busStopSpot.GetAnimal();

                if(animal != null) {
                    animal.MakeAvailable();
                }
            }
        }
        else {
            ownTransform.localPosition = visiblePosition;
            AddAnimals();
        }

        activated = active;

    }

    public List<BusStopAnimalSpot> GetAnimalSpots() {
        // A copy, so callers cannot change this stop's own spot list.
        return new List<BusStopAnimalSpot>(animalSpots);
    }

    [SerializeField]
    StopSituation[] situations;

    public bool preferForTesting;

    public void ImmediateDriveIn() {

        int index = Mathf2.BetterRandomInt(0, situations.Length - 1);
        situations[index].DriveInBus();
    }


    void AddAnimals() {
        int count = Mathf2.BetterRandomInt(1, maxAnimalsForPickup);

        // Working copy; each chosen spot is removed so no spot gets two animals.
        List<BusStopAnimalSpot> tmpAnimalSpots = new List<BusStopAnimalSpot>(animalSpots);
        int index = 0;
        for(int i = 0; i < count; i++) {
            // Random.Range with ints excludes the upper bound, so every spot left can be chosen.
            index = UnityEngine.Random.Range(0, tmpAnimalSpots.Count);
            BusStopAnimalSpot animalSpot = tmpAnimalSpots[index];
            tmpAnimalSpots.RemoveAt(index);
            DrivingGameAnimal animal = DrivingGameAnimalPool.GetAvailableAnimal();
            // Pool exhausted: the remaining spots stay empty.
            if(animal == null) {
                break;
            }

            animal.WaitForBusAt(animalSpot, true);
        }
    }

    public bool IsInSituation() {
        return inSituation;
    }

    void OnDestroy() {
        instances.Remove(this);
    }

}
