/*
 * Makes a bird fly off when the bus honks within hornFlyDistance, or when the bus or the AI car
 * enters its trigger. A flight plays the object's default animation, the wing animation and a
 * flapping sound. OnAnimationComplete stops both animations and sets needReset. Update then
 * rewinds the bird once the bus is at least resetDistance away.
 */
using UnityEngine;



public class Bird : MonoBehaviour
{

    [SerializeField]
    private Animation wingAnimation;
    private Transform busTransform;

    public float hornFlyDistance = 20f;

    private bool needReset = false;
    private float resetDistance = 200;

    private Transform ownTransform;

    private Transform carTransform;
    [SerializeField]
    private AudioSource flappingSound;


    void Start()
    {
        ownTransform = transform;
        busTransform = Bus.GetInstance().GetTransform();

        carTransform = AIVehicle.GetInstance().GetTransform();
        HornButton.GetInstance().onHorn += OnHorn;
    }



    void Update()
    {
        // Play, Sample and Stop together snap the default animation back to its first frame
        // without leaving it running.
        if (needReset && GetDistanceToBus() >= resetDistance)
        {
            animation.Play();
            animation.Sample();
            animation.Stop();
            needReset = false;
        }
    }

    private float GetDistanceToBus()
    {
        return Vector3.Distance(busTransform.position, ownTransform.position);
    }

    private void TryFly()
    {
        // No new flight starts while one plays or while the bird still waits for its reset.
        if (!animation.isPlaying && !needReset)
        {
            flappingSound.Play();
            wingAnimation.Play();
            animation.Play();
        }

    }

    void OnHorn()
    {
        if (GetDistanceToBus() <= hornFlyDistance)
            TryFly();
    }

    void OnTriggerEnter(Collider c)
    {
        if (c.transform != busTransform && c.transform != carTransform)
            return;
        TryFly();
    }

    void OnAnimationComplete()
    {
        needReset = true;
        wingAnimation.Stop();
        animation.Stop();
    }
}
