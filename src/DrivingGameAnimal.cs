using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Component that controls a driving game animal. These animals are instantiated by the DrivingGameAnimalPool.
/// </summary>
public class DrivingGameAnimal : MonoBehaviour{
    /// <summary>
    /// Raised after every state assignment in this class, so listeners can read the new state
    /// through GetState.
    /// </summary>
    public delegate void OnAnimalStateChanged(DrivingGameAnimal animal);
    public event OnAnimalStateChanged onAnimalStateChanged;
    /// <summary>
    /// This enum specifies all the states 
    /// </summary>
    public enum State{
        None, //  not initialized
        Floating,  // inside the start circle in the bus
        FallingToSeat, // start falling animation
        InBus, // inside the bus on a seat
        FallingToWait, // start falling animation
        WaitingForBus, // waiting outside at the bus stop
        WaitingForSeat, // waiting for free seat
        WaitingForZebra, // waiting at zebra crossing
        WalkingOnZebra, // walking over the zebra
        WalkingIntoBus, // start walking into the bus
        WalkingOutOfBus, // start walking out of the bus
        WavingToBus // waving to the bus after crossing the zebra
    }
    
    // Current animal state indicating what it is doing right now
    private State state = State.None;
    
    // The maximum speed the animal can rotate while using RotateTowards
    private const float maxRotationSpeed = 12;
    
    private Transform ownTransform;
    private Vector3 invisiblePosition;
    
    private SeatingGameDrag seatingGameDrag;
    
    private Seat claimedSeat;
    private BusStopAnimalSpot claimedSpot;
    private SeatingGameWaitingSpot claimedBusWaitingSpot;
    
    // used for footstep sounds
    private AudioSource step;
    // used for sit sounds
    private AudioSource sitSound;
    
    
    // static list of all the existing animals in the scene. This is used to make all the animals dance at once, e. g. when the end game cheering takes place
    static List<DrivingGameAnimal> instances;
    
    
    private ZebraAnimalSpot waitingAtZebraSpot;
    private bool startAtZebraTarget;
    
    // our target bus
    Bus bus;
    
    // layer id of the zebra. Used to do a ray cast correctly and place the animal to the height of the zigzag pattern.
    private int zebraLayerId;

    // height of the animal when it started waiting at the zebra. Used when the ray cast hits nothing.
    private float startHeight;
    
    // the shadow for the animal. This is placed under the animal all the time
    public Transform shadow;

    // the animation component that has all the animal animations.
    Animation animation;

    /// <summary>
    /// The walking speed. for some animal we want to make them walk faster or slower.
    /// </summary>
    public float maxWalkingSpeed = 2;

    /// <summary>
    /// The global animal scale when making animals smaller or larger when they walk into the bus
    /// or wait on the zebra.
    /// </summary>
    public float situationScale = 1.4f;

    /// <summary>
    /// Scale applied to the animal when it is empty out of bus.
    /// </summary>
    public float outsideScale = 1.8f;

    /// <summary>
    /// Scale applied to the animal when it is sitting in bus or waiting at bus stop.
    /// </summary>
    public float normalScale = 1;

    /// <summary>
    /// Used by the pool to know which pool group the animal belongs to. The animal pool can create
    /// several groups of animals so they don't conflict when the user uses many buses in the last minigame.
    /// </summary>
    public int poolGroup = -1;

    /// <summary>
    /// Used by the pool to know which type the animal is an can handle the prefab array to switch between
    /// adults, camels, owls and so on.
    /// </summary>
    public int typeId = -1;
		
    /// <summary>
    /// in the awake method we prepare all components and lists
    /// </summary>
    void Awake(){
        // The list is static and shared by every animal in the scene, so only the first Awake
        // creates it.
        if (instances ==  null){
            instances = new List<DrivingGameAnimal>();
        }
        instances.Add(this);
        // the animals use a trick to always be in the scene. Therefore they move far away under the level and not
        // be seen by the player
        invisiblePosition = new Vector3(0, -5000, 0);
        // Cached once, because every later move, scale and parent change goes through this
        // reference.
        ownTransform = transform;
        // Pooled animals are parked far below the level instead of being disabled, so they never
        // show until they are given a spot.
        ownTransform.position = invisiblePosition;

        // get the Drag script
        seatingGameDrag = GetComponent<SeatingGameDrag>();        

        // load foot steps and sit sounds
		step = transform.Find("footstep_sound").audio;
        // Both sounds come from child objects with these exact names, so a prefab without them
        // fails here in Awake.
        sitSound = transform.Find("sit_sound").audio;
		
        // get animation component
        animation = GetComponent<DrivingGameAnimalGraphic>().GetAnimation();
		
    }

    /// <summary>
    /// The layer and bus are looked up in Start rather than Awake, so the bus can finish its own
    /// Awake first.
    /// </summary>
    void Start(){
        // get the layer id of the zebra we need that later when ray casting
        zebraLayerId = LayerMask.NameToLayer("zebra");
        // find bus
        bus = Bus.GetInstance();
    }

    void Update(){
        // if we are waving to the bus, rotate towards it
        switch(state){
            case State.WavingToBus:
                // The direction is normalised and then turned by at most deltaTime * 12 radians
                // per frame, so the animal turns smoothly to face the bus.
                Vector3 rotation = bus.GetTransform().position - ownTransform.position;
                rotation.Normalize();
                rotation = Vector3.RotateTowards(ownTransform.forward, rotation, Time.deltaTime * maxRotationSpeed, float.MaxValue);
                ownTransform.forward = rotation;
                break;
        }
    }

    /// <summary>
    /// Release occupation removes all stuff the animal did when it is reassigned to another spot.
    /// </summary>
    void ReleaseOccupation(){
        // Every reassignment goes through here: running tweens and a pending sit stop, every
        // claimed spot is released and its event handlers removed, and the scale goes back to normal.
        Debug.LogWarning("ReleaseOccupation() " + name);
		iTween.Stop(gameObject);
		CancelInvoke("SetSitState");
        // release claimed seat
        if (claimedSeat != null){
            claimedSeat.Release();
            claimedSeat = null;
        }
        // release claimed bus-stop spot
        if (claimedSpot != null){
            // The handler is removed before the spot is released, so a bus that later drives into
            // that stop no longer rescales this animal.
            claimedSpot.GetBusStop().onBusDrivingIn -= OnBusDrivingIntoBusStop;
            claimedSpot.Release();
            claimedSpot = null;
        }
        // release claimed zebra spot
        if (waitingAtZebraSpot != null) {
        	waitingAtZebraSpot.Release();
            waitingAtZebraSpot.GetZebraCrossing().onBusStoppedAtZebra -= OnBusStoppedAtZebra;
            waitingAtZebraSpot.GetZebraCrossing().onBusDriveIntoZebra -= OnBusDriveIntoZebra;
            waitingAtZebraSpot = null;
        }
			
		if (claimedBusWaitingSpot != null){
			claimedBusWaitingSpot.Release();
			claimedBusWaitingSpot = null;
		}
		
        // Callers that need another scale set it after this call, because this line always resets
        // it.
        ownTransform.localScale = Vector3.one * normalScale;
    }

    /// <summary>
    /// The animal switches to situationScale once the bus approaches the crossing it waits at.
    /// </summary>
    void OnBusDriveIntoZebra(ZebraCrossing crossing){
        ownTransform.localScale = Vector3.one * situationScale;
	}

    void OnBusDrivingIntoBusStop(BusStop busStop){
		ownTransform.localScale = Vector3.one * situationScale;
	}
	
    public Seat GetClaimedSeat(){
        return claimedSeat;
    }

    public SeatingGameDrag GetSeatingGameDrag(){
        return seatingGameDrag;
    }

    /// <summary>
    /// This is subscribed only while the animal waits at a zebra spot, and it is removed again when
    /// the walk starts or the spot is released.
    /// </summary>
    public void WaitForZebraAt(ZebraAnimalSpot spot) {
        // make instance of this animal unavailable, so it is not recycled in the pool while we are running this animation
        DrivingGameAnimalPool.MakeUnAvailable(this);
        // decide to randomly start on the left or right side of the zebra crossing. the animal will then walk
        // across the zigzag patter
        startAtZebraTarget = Mathf2.BetterRandomInt(0, 1) == 1;
        ownTransform.parent = null;
        ownTransform.forward = startAtZebraTarget ? spot.GetTargetSpot().forward : spot.GetTransform().forward;
        // The spot is released after the parent and facing are set, and before the outside scale
        // is applied, because the release resets the scale to normalScale.
        ReleaseOccupation();
        ownTransform.localScale = Vector3.one * outsideScale;
        spot.Claim(this);
        waitingAtZebraSpot = spot;
        waitingAtZebraSpot.GetZebraCrossing().onBusStoppedAtZebra += OnBusStoppedAtZebra;
        waitingAtZebraSpot.GetZebraCrossing().onBusDriveIntoZebra += OnBusDriveIntoZebra;
        ownTransform.position = startAtZebraTarget ? spot.GetTargetSpot().position : spot.GetTransform().position;
        // This height is stored so OnWalkUpdate has a fallback when the downward ray misses the
        // zebra layer.
        startHeight = ownTransform.position.y;

        state = State.WaitingForZebra;
        DispatchStateChange();
    }

    /// <summary>
    /// Raises the bus stopped at zebra event. Start to walk the zigzag pattern. onWalkUpdate and onWalkComplete
    /// take care of the component position interpolation.
    /// </summary>
    /// <param name="crossing">Crossing.</param>
    void OnBusStoppedAtZebra(ZebraCrossing crossing){
        // Both handlers are removed first, so a second stop of the bus cannot start the walk
        // again.
        waitingAtZebraSpot.GetZebraCrossing().onBusStoppedAtZebra -= OnBusStoppedAtZebra;
        waitingAtZebraSpot.GetZebraCrossing().onBusDriveIntoZebra -= OnBusDriveIntoZebra;
        Vector3 toPos = startAtZebraTarget ? waitingAtZebraSpot.GetTransform().position : waitingAtZebraSpot.GetTargetSpot().position;
        float distance = Vector3.Distance(toPos, ownTransform.position);
        // The walk takes distance divided by speed. For example, 6 units at speed 2 take 3 seconds
        // with linear easing.
        float time = distance / maxWalkingSpeed;
        iTweenParams p = new iTweenParams();
        p.time = time;
        p.easeType = iTween.EaseType.linear;
        p.from = transform.position;
        p.to = toPos;
        p.onComplete = "OnWalkComplete";
        p.onCompleteTarget = gameObject;
        p.onUpdate = "OnWalkUpdate";
        p.onUpdateTarget = gameObject;
        // ValueTo only interpolates a Vector3 and passes it to OnWalkUpdate, which sets the real
        // position after correcting the height.
        iTween.ValueTo(gameObject, p.ToHash());
        state = State.WalkingOnZebra;
        DispatchStateChange();
    }
    
    /// <summary>
    /// called when walking over the zebra. It calculates the correct y position so the animal is always
    /// standing at the top of the zigzag.
    /// </summary>
    /// <param name="position">Position.</param>
    void OnWalkUpdate(Vector3 position){
        // The ray starts one unit above the new position and points down, so it still hits the
        // zigzag surface when the animal is slightly below it.
        Ray ray = new Ray(position + new Vector3(0,1,0), Vector3.down);
        RaycastHit hit;
        float posY = startHeight;
        if (Physics.Raycast(ray, out hit, float.MaxValue, 1 << zebraLayerId)) {
            posY = hit.point.y;
        }
        // The tiny offset lifts the animal just above the hit surface.
        position.y = posY + 0.0001f;
        ownTransform.position = position;
        // The animal is tilted to the surface normal. When the ray misses, hit is left at its
        // default value.
        ownTransform.LookAt(position + ownTransform.forward, hit.normal);
    }
    
    /// <summary>
    /// Called when the animal is done walking. it just notifies the listeners that the animal
    /// is now waving to a bus and leaves position handling to the next routine.
    /// </summary>
    void OnWalkComplete(){
        // after walking we wait for the bus to stop next time
        state = State.WavingToBus;
        // Update only turns the animal toward the bus while it is in WavingToBus.
        DispatchStateChange();
    }
		
    /// <summary>
    /// This animals waits at a bus stop. It claims the spot, windups the seat game and releases all other occupations
    /// the animal might have had.
    /// </summary>
    /// <param name="spot">Spot.</param>
    /// <param name="immediate">If set to <c>true</c> put the animal immediately to the bus stop. If not the animal falls from above</param>
    public void WaitForBusAt(BusStopAnimalSpot spot, bool immediate){
        // make instance of this animal unavailable, so it is not recycled in the pool while we are running this animation
        DrivingGameAnimalPool.MakeUnAvailable(this);
        ownTransform.parent = null;
        ownTransform.forward = spot.GetTransform().forward;
        ReleaseOccupation();

        spot.Claim(this);
        ownTransform.localScale = Vector3.one * outsideScale;
        claimedSpot = spot;
        spot.GetBusStop().onBusDrivingIn += OnBusDrivingIntoBusStop;
				
        // An immediate placement skips the fall, so the state goes straight to WaitingForBus.
        if (immediate){
            ownTransform.position = spot.GetTransform().position;
            state = State.WaitingForBus;
            DispatchStateChange();
		}else{
            float height = ownTransform.position.y;
            Vector3 toPos = spot.GetTransform().position;
            // Only x and z are moved to the spot. The current height is kept, and the tween drops
            // the animal from there onto the spot with a bounce.
            ownTransform.position = new Vector3(toPos.x, height, toPos.z);
            iTweenParams p = new iTweenParams();
            p.time = 1; // seconds
            p.easeType = iTween.EaseType.easeOutBounce;
            p.position = toPos;
            p.onComplete = "OnFallComplete";
            p.onCompleteTarget = gameObject;
            // OnFallComplete is not defined in this class, so iTween's completion call is only
            // handled if another component on this object defines it.
            p.onCompleteParams = State.WaitingForBus;
            iTween.MoveTo(gameObject, p.ToHash());
            // move
            state = State.FallingToWait;
            DispatchStateChange();
		}
    }

    /// <summary>
    /// The tween animates a value from 0 up to height and writes it to floatingHeight. Nothing is
    /// moved directly; FloatAt applies the value on each call.
    /// </summary>
    void TweenToHeight(float height, float time){
		iTweenParams p = new iTweenParams();
		p.time = time;
		p.easeType = iTween.EaseType.easeInOutCubic;
		p.to = height;
		p.from = 0;
        p.onUpdate = "OnTweenUpdate";
        p.onUpdateTarget = gameObject;
		iTween.ValueTo(gameObject, p.ToHash());
	}

    void OnTweenUpdate(float height){
        floatingHeight = height;
    }
    float floatingHeight;
	
    /// <summary>
    /// Sets the positions of all animals that are currently floating.
    /// </summary>
    /// <param name="position">Position.</param>
    public void FloatAt(Vector3 position){
        // Only the first call after another state releases the old claims and starts the lift
        // tween. Later calls just follow the given position.
        if (state != State.Floating){
            ReleaseOccupation();
            floatingHeight = 0;
            TweenToHeight(0.5f, 0.5f);
        }
		ownTransform.position = position;
        // The lift is applied to the animation child, so the root keeps the exact position that
        // was passed in.
        animation.transform.localPosition = new Vector3(0, floatingHeight, 0);
        state = State.Floating;
        DispatchStateChange();
    }
    
    /// <summary>
    /// Sits this animal on a claimed seat. it will fall into the seat if immediate is false or put instantly
    /// if the immediate was true.
    /// </summary>
    /// <param name="seat">Seat.</param>
    /// <param name="immediate">If set to <c>true</c> immediate.</param>
    public void SitInBus(Seat seat, bool immediate){
        // make instance of this animal unavailable, so it is not recycled in the pool while we are running this animation
        DrivingGameAnimalPool.MakeUnAvailable(this);
        // The previous seat and spots are released before this seat is claimed.
        ReleaseOccupation();
        // Then we set the claim. This will call some event handler so that the LevelDrivingManager can
        // check if the animal sits on the correct spot.
        seat.Claim(this);
        claimedSeat = seat;

        // attach to the seats transform. Now we can only animate the animal transform
        ownTransform.parent = seat.GetSeatingPoint(); 
        ownTransform.localRotation = Quaternion.identity;
        if (animation == null){
			Debug.LogWarning("animation is null");
		}
		if (animation.transform == null){
			Debug.LogWarning("animation.transform is null");
		}
		
		// The world height of the graphic is read before the root is moved onto the seat, so the
		// fall starts from where the animal was.
		Vector3 graphicPosition = animation.transform.position;
        ownTransform.localPosition = Vector3.zero;

        if (immediate){
			animation.transform.localPosition = Vector3.zero;
            state = State.InBus;
            DispatchStateChange();
        }else{
            Vector3 seatPosition = seat.GetSeatingPoint().position;
            animation.transform.position = new Vector3(seatPosition.x, graphicPosition.y, seatPosition.z);

            iTweenParams p = new iTweenParams();
            // This tween is very short, so the drop is nearly instant. The 0.5-second Invoke below
            // is what actually ends FallingToSeat.
            p.time = 0.0013f; // seconds
            p.easeType = iTween.EaseType.easeInCubic;
            p.position = Vector3.zero;
            p.isLocal = true;
            iTween.MoveTo(animation.gameObject, p.ToHash());
            sitSound.Play();
            state = State.FallingToSeat;            
            // we let the fall animation play, then wait for 0.5 seconds and then finish the animation
            Invoke("SetSitState", 0.5f);
            DispatchStateChange();
        }
    }

    void SetSitState(){
        state = State.InBus;
        DispatchStateChange();
    }

    private void DispatchStateChange(){
        if (onAnimalStateChanged != null){
            onAnimalStateChanged(this);
        }
    }
	
    /// <summary>
    /// Marks this animal as available in the pool. It will then be used again in the next run to fill seats,
    /// wait at bus stops and jump onto zebra crossings.
    /// </summary>
    public void MakeAvailable(){
		// Its spot, seat and crossing are given up, and it is parked, before it is re-added to the pool.
		ReleaseOccupation();
		ownTransform.position = invisiblePosition;
        state = State.None;
        DrivingGameAnimalPool.MakeAvailable(this);
    }
	
    public State GetState(){
        return state;
    }

	
    /// <summary>
    /// Walks from start to the corresponding DrivingGameSpot (Has to be a seat spot or a waiting spot because its the only spots
    /// that have a drop offstate) inside the minigame, if it gets interrupted it will placed on it and interrupt its current walkstate
    /// </summary>
    /// <param name="start">Start.</param>
    /// <param name="spot">Spot.</param>
	public void WalkIntoBusAndWait(Vector3 start, SeatingGameWaitingSpot spot){
        // The animal is not removed from the pool's available list here, unlike the other
        // placement methods.
        ReleaseOccupation();
        spot.Claim(this);
        claimedBusWaitingSpot = spot;
        Vector3 end = spot.GetTransform().position;
		Vector3 difference = end - start;
		ownTransform.position = start;
		ownTransform.forward = Vector3.Normalize(difference);
		
		iTweenParams p = new iTweenParams();
        p.position = end;
        p.easeType = iTween.EaseType.easeInOutCubic;
        p.delay = 1;
		// The duration is three times distance over speed. For example, 4 units at speed 2 give 6
		// seconds, after a 1-second delay.
		p.time = 3*difference.magnitude / maxWalkingSpeed;
		p.onCompleteTarget = gameObject;
        p.onComplete = "OnWalkedIntoBus";
		iTween.MoveTo(gameObject, p.ToHash());
		if (step != null){
			// The footsteps wait out the walk's 1-second delay.
			PlayStepFoot(p.time, p.delay);
		}
        state = State.WalkingIntoBus;
        DispatchStateChange();
	}
	
    /// <summary>
    /// Walks the out of bus on the direct way if it gets interrupted it will placed inside and interrupt its current walkstate.
    /// </summary>
    /// <param name="start">Start.</param>
    /// <param name="end">End.</param>
	public void WalkOutOfBusAndDisappear(Vector3 start, Vector3 end){
        ReleaseOccupation();
		Vector3 difference = end - start;
		ownTransform.position = start;
		ownTransform.forward = Vector3.Normalize(difference);
		// The parent is cleared after the position is set, so start is read relative to the old
		// parent.
		ownTransform.parent = null;
		iTweenParams p = new iTweenParams();
		p.position = end;
		p.easeType = iTween.EaseType.easeOutCubic;
		p.time = 3*difference.magnitude / maxWalkingSpeed;
		p.onCompleteTarget = gameObject;
        p.onComplete = "OnWalkedOutOfBus";
		iTween.MoveTo(gameObject, p.ToHash());
		if (step != null){
			PlayStepFoot(p.time);
		}
        state = State.WalkingOutOfBus;
        DispatchStateChange();
	}
	
    /// <summary>
    /// Plays looped foot step sounds for the current walk. It uses the passed duration to stop the sound
    /// when the animal reached the target transforms.
    /// </summary>
    /// <param name="time">Time.</param>
	private void PlayStepFoot(float time, float delay = 0f){
		// The sound recursion stops once the remaining time drops to zero or below.
		if(time > 0){
			StartCoroutine(PlaySound(time, delay));
		}
	}

    private IEnumerator PlaySound(float time, float delay) {        
		yield return new WaitForSeconds(delay);
		step.Play();
		float length = step.clip.length + 0.5f;
		// Each pass waits the clip length plus 0.5 seconds, the time it takes off the walk.
		yield return new WaitForSeconds(length);
		PlayStepFoot(time-length);
	}
	
    /// <summary>
    /// Returns the claimed bus stop spot.
    /// </summary>
    /// <returns>The claimed bus stop spot.</returns>
    public BusStopAnimalSpot GetClaimedBusStopSpot(){
        return claimedSpot;
    }
	
    void OnWalkedOutOfBus(){
        Debug.LogWarning("Walked out of bus " + Time.time);
		// Reaching the exit returns the animal straight to the pool.
		MakeAvailable();
	}
	
    void OnWalkedIntoBus(){
        state = State.WaitingForSeat;
        DispatchStateChange();
	}

    /// <summary>
    /// Gets all animals fro the pool.
    /// </summary>
    /// <returns>The all animals.</returns>
    public static List<DrivingGameAnimal> GetAllAnimals(){
        return instances;
    }
    
    void OnDestroy(){
        instances.Remove(this);
        // The animal is taken out of both the static instance list and its pool group, so neither
        // keeps a destroyed object.
        DrivingGameAnimalPool.MakeUnAvailable(this);
    }
    
}
