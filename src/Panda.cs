using UnityEngine;

public class Panda : DispatchingMonoBehaviour {

    Animation _anim;
    SplashBus _bus;

    void Start () {        
        _anim = GetComponent<Animation>();
        _bus = UnityObjectHelper.FindObjectByType<SplashBus>();
        _bus.AddEventListener(gameObject);   				
    }

    void Update () {

    }

    void OnPositionReached(){
        // bus has reached its target position! awesome!
        PlayWaving();    
    }

    // bus is stopped. Now panda is waving until we can start the game
    void PlayWaving()
    {
        // The animation is played through the inherited animation property, not through _anim.
        animation.clip = animation["waving"].clip;
        animation.CrossFade("waving", 0.2f);
        // The done message fires once the waving clip has played out one full length.
        Invoke("DispatchAnimDoneMessage", animation.clip.length);
    }

    void DispatchAnimDoneMessage(){
        animation.clip = animation["happy_cheering"].clip;
        animation.CrossFade("happy_cheering", 0.2f);
        DispatchMessage("WavingAnimDone", null);    
    }
}     
