using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This component is in charge for animation and looks of a driving game animal. It listens to
/// state change events from the DrivingGameAnimal component and reacts accoring to the state that got changed.
/// </summary>
[RequireComponent (typeof (DrivingGameAnimal))]
public class DrivingGameAnimalGraphic : MonoBehaviour {
    /// <summary>
    /// Default animation component. All clips must be fired here alien style.
    /// </summary>
    [SerializeField] Animation animation;
    
    /// <summary>
    /// Clip played when the animal just sat into its claimed seat.
    /// </summary>
    [SerializeField] AnimationClip sitClip;
    
    /// <summary>
    /// Clip played when the animal just stood up and waits for a bus or just waits on seat.
    /// </summary>
    [SerializeField] AnimationClip standClip;
    
    /// <summary>
    /// Clip played when the animal walks.
    /// </summary>
    [SerializeField] AnimationClip walkClip;
    
    /// <summary>
    /// Clip played while the animal sits and waits or eats.
    /// </summary>
    [SerializeField] AnimationClip sittingClip;
    
    /// <summary>
    /// Clip played while the animal is initialized in the start circle in the seating minigame.
    /// </summary>
    [SerializeField] AnimationClip holdClip;
    /// <summary>
    /// Clip played when the animal cheers sitting.
    /// </summary>
    [SerializeField] AnimationClip cheerSit;

    /// <summary>
    /// Clip played when the animal cheers standing.
    /// </summary>
    [SerializeField] AnimationClip cheerStand;

    /// <summary>
    /// Cached control script.
    /// </summary>
    private DrivingGameAnimal control;

    /// <summary>
    /// Cached transform component.
    /// </summary>
    private Transform ownTransform;
    
    /// <summary>
    /// Transform used to calculate the light probe/directional light dependency. Just an empty
    /// transform, positioned slightly over the animals foot print
    /// </summary>
    private Transform lightCollector;
    
    /// <summary>
    /// Cached reference to the bus transform.
    /// </summary>
    private Transform busTransform;

    /// <summary>
    /// the shader used when walking the outside
    /// </summary>
    [SerializeField]
    Shader normalShader;
    
    /// <summary>
    /// The shader used when walking the animal into the bus. We added a color property to the 
    /// inside shader to be able to tint the animal down a little.
    /// </summary>
    [SerializeField]
    Shader inBusShader;
    
    /// <summary>
    /// The color used for tinting the inbus shader
    /// </summary>
    Color inBusShaderColor = new Color32(86, 86, 86, 255);
    
    /// <summary>
    /// List of all renderers of the animal. those are toggled from inbus shader and normal shader.
    /// </summary>
    List<Renderer> renderers;

    /// <summary>
    /// If set, the light collector position is updated every frame relative to the bus.
    /// </summary>
    private bool updateLightCollector;

    /// <summary>
    /// Used when cheer is done to determine which animation to play after cheering
    /// </summary>
    AnimationClip clipAfterCheer;
    
    /// <summary>
    /// Used when cheering is done to determine which fade time to use when blending to another animation.
    /// </summary>
    float fadeTimeAfterCheer;

	/// <summary>
	/// Every clip field must be assigned; a missing one throws on its name here.
	/// </summary>
	void Start () {
        // prepare animation component and add all clips to it
        animation.clip = walkClip;
        animation.AddClip(walkClip, walkClip.name);
        animation.AddClip(sittingClip, sittingClip.name);
        animation.AddClip(holdClip, holdClip.name);        
        animation.AddClip(sitClip, sitClip.name);
        animation.AddClip(standClip, standClip.name);
        animation.AddClip(cheerSit, cheerSit.name);
        animation.AddClip(cheerStand, cheerStand.name);
        animation.Play();

        // cache control script
        control = GetComponent<DrivingGameAnimal>();

        // cached before the current state is read, since a floating animal faces the camera from it
        ownTransform = transform;

        // read current state
        OnControlStateChange(control);
        // install listener to state changes
        control.onAnimalStateChanged += OnControlStateChange;
                
        // create empty transform that is used to calculate the light probe position
        lightCollector = new GameObject().transform;
        
        // prepare renderer list
        Renderer[] renderersInChildren = animation.GetComponentsInChildren<Renderer>();
        renderers = new List<Renderer>();
        Material tempMaterial;
        foreach (Renderer renderer in renderersInChildren){
            tempMaterial = renderer.material;
            renderers.Add(renderer);
        }
        busTransform = Bus.GetInstance().GetTransform();
	}
	
    /// <summary>
    /// returns the animation component of the animal.
    /// </summary>
    /// <returns>The animation.</returns>
    public Animation GetAnimation(){
        return animation;
    }
	
    /// <summary>
    /// This method is called when a state change event is fired by the control script.
    /// </summary>
    /// <param name="animal">Animal.</param>
    void OnControlStateChange(DrivingGameAnimal animal){
        // A pending CheerDone is cancelled, so it cannot override the animation chosen for the new
        // state.
        CancelInvoke("CheerDone");
        DrivingGameAnimal.State state = animal.GetState();
        switch(state){
            case DrivingGameAnimal.State.InBus:
                 // During the seating minigame, reaching a seat triggers the sitting cheer instead
                 // of the plain sitting loop.
                 if (Minigame1Seating.GetInstance().IsPlaying()){
                    Cheer(false);
                }else{
                    animation.CrossFade(sittingClip.name, 0.2f, PlayMode.StopAll);                                        
                }
                break;
            case DrivingGameAnimal.State.WaitingForBus:
                // use the same clip for walking into bus and out of bus as waiting, since they are the same.
                // fall-through case
            case DrivingGameAnimal.State.WaitingForSeat:
                // fall-through case
            case DrivingGameAnimal.State.WaitingForZebra:
                // fall-through case
            case DrivingGameAnimal.State.WalkingIntoBus:
                // fall-through case
            case DrivingGameAnimal.State.WalkingOutOfBus:
				// fall-through case
            case DrivingGameAnimal.State.WavingToBus:
                animation.CrossFade(standClip.name, 0.2f, PlayMode.StopAll);
                break;
            case DrivingGameAnimal.State.Floating:
                // look at camera, so animal is not rotate away while in circle
                animation.transform.forward = SeatingCamera.GetInstance().GetTransform().position - ownTransform.position;
                // hold.
                animation.CrossFade(holdClip.name, 0.2f, PlayMode.StopAll);                                        
                break;
            case DrivingGameAnimal.State.FallingToSeat:
                // fall-through case
            case DrivingGameAnimal.State.FallingToWait:
                // The local rotation is reset so that a facing left from Floating does not carry
                // into the fall.
                animation.transform.localRotation = Quaternion.identity;
                animation.CrossFade(sitClip.name, 0.0f, PlayMode.StopAll);            
                break;
            case DrivingGameAnimal.State.WalkingOnZebra:
                animation.CrossFade(walkClip.name, 0.2f, PlayMode.StopAll);            
                break;
        }
        // Lighting changes only for the states listed in ToggleLightProbes; all other states keep
        // the current setup.
        ToggleLightProbes(state);
    }
    
    /// <summary>
    /// Toggles the light probes depending on state. If the animal stands inside the drivin bus it
    /// uses the light probes and inbus shader slightly toned down. If the animal is not inside the bus
    /// it does not use lightprobes and the normal shader.
    /// </summary>
    /// <param name="state">State.</param>
    private void ToggleLightProbes(DrivingGameAnimal.State state){
        switch(state){
            case DrivingGameAnimal.State.WalkingIntoBus:
                // A state change can arrive before Start has built the renderer list, so nothing
                // is changed until it exists.
                if (renderers == null){
                    return;
                }
                foreach (Renderer renderer in renderers){
                    renderer.useLightProbes = true;
                    renderer.lightProbeAnchor = lightCollector;
                    // This changes the shared material, so every renderer that uses the same
                    // material also switches shader.
                    renderer.sharedMaterial.shader = inBusShader;
                    renderer.sharedMaterial.SetColor("_Color", inBusShaderColor);
                }
                updateLightCollector = true;
                break;
            case DrivingGameAnimal.State.WaitingForBus:
                // fall through
            case DrivingGameAnimal.State.WaitingForZebra:
                // fall through
            case DrivingGameAnimal.State.None:
                if (renderers == null){
                    return;
                }
                foreach (Renderer renderer in renderers){
                    renderer.useLightProbes = false;
                    renderer.lightProbeAnchor = null;
                    renderer.sharedMaterial.shader = normalShader;
                }
                updateLightCollector = false;
                break;
        }
    }
    
    /// <summary>
    /// This method is needed to update the lightprobe position, since we will have to constantly
    /// calculate the relative position between bus and animal
    /// </summary>
    void Update () {
        if (!updateLightCollector){
            return;
        }
        // The anchor is placed at the animal's offset from the bus, which keeps the probe sample
        // fixed in bus space while the bus moves.
        lightCollector.position = ownTransform.position - busTransform.position;
	}
	
    /// <summary>
    /// Plays the cheer animation and gets called by the LevelDrivingManager when the level ended successfull.
    /// After animation played the animal will play the sit or sitting animation as default.
    /// </summary>
    /// <param name="stand">If set to <c>true</c> stand.</param>
    public void Cheer(bool stand){
        AnimationClip clip = stand ? cheerStand : cheerSit;
        animation.CrossFade(clip.name, 0.2f, PlayMode.StopAll);
        if (stand){
            clipAfterCheer = standClip;
            fadeTimeAfterCheer = 0.2f;
            // The standing cheer hands over 0.2 seconds early, which matches the fade time.
            Invoke("CheerDone", clip.length - 0.2f);
        }else{
            clipAfterCheer = sittingClip;
            fadeTimeAfterCheer = 1;
            // The sitting cheer plays for two clip lengths and then fades over 1 second.
            Invoke("CheerDone", clip.length * 2);
        }
    }

    /// <summary>
    /// called, when cheer is done to play the default animation after cheering
    /// </summary>
    void CheerDone(){
        animation.CrossFade(clipAfterCheer.name, fadeTimeAfterCheer, PlayMode.StopAll);
    }

    /// <summary>
    /// The light collector is no child of the animal, so it is destroyed with it here.
    /// </summary>
    void OnDestroy(){
        if (lightCollector != null){
            Destroy(lightCollector.gameObject);
        }
    }

}
