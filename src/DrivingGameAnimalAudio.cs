using UnityEngine;

/// <summary>
/// Simple component that listens to the control of a game animal and triggers audio events accordingly.
/// </summary>
[RequireComponent (typeof (DrivingGameAnimal))]
public class DrivingGameAnimalAudio : MonoBehaviour {

    /// <summary>
    /// The audio set. has a variety of sounds to trigger
    /// </summary>
    [SerializeField] DrivingGameAnimalAudioSet audioSet;
	
    /// <summary>
    /// cached control script
    /// </summary>
    private DrivingGameAnimal control;
    
	// Use this for initialization
	void Start () {
        // The state is read once before subscribing, so the sound for a state set before Start
        // still plays.
        control = GetComponent<DrivingGameAnimal>();
        // call once to init inital state
        OnControlStateChange(control);
        // when state changes, make sure the animation and graphic updates itself
        control.onAnimalStateChanged += OnControlStateChange;
        
	}
	
    /// <summary>
    /// Reactes on control state change and triggers a random sound from the set.
    /// </summary>
    /// <param name="animal">Animal, the affected animal that triggered the state change event</param>
	void OnControlStateChange(DrivingGameAnimal animal){
        DrivingGameAnimal.State state = animal.GetState();
        switch(state){
            // Walking into the bus intentionally plays no sound here; its footsteps come from
            // DrivingGameAnimal itself.
            case DrivingGameAnimal.State.WalkingIntoBus:
                break;
            case DrivingGameAnimal.State.WalkingOnZebra:
                audioSet.walk.Play();
                break;
            case DrivingGameAnimal.State.WavingToBus:
                audioSet.bye.Play();
                break;
            case DrivingGameAnimal.State.WaitingForSeat:
                audioSet.curious.Play();
                break;
        }
	}

    /// <summary>
    /// Called by other animations, e. g. when the animals are cheering at end of level.
    /// </summary>
    public void Cheer(){
        // This picks between the two sounds with about equal odds.
        if (Random.Range(0f, 100f) > 50f){
            audioSet.cheer.Play();
        }else{
            audioSet.happy.Play();
        }
    }
}
