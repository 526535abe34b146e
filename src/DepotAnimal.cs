/*
 * Keeps an animal at the depot turned toward the bus. Wait plays the waiting clip at
 * drivingInScale, together with a happy or yeah sound when the bus comes in, or a bye sound two
 * seconds later otherwise. Wave plays the waving clip at normalScale. Both clips are registered in
 * Start, so Wait and Wave depend on Start having run.
 */
using UnityEngine;

public class DepotAnimal : MonoBehaviour
{

    [SerializeField]
    private AnimationClip waitingClip;
    [SerializeField]
    private AnimationClip wavingClip;

    private Transform ownTransform;
    private Transform busTransform;


    public float normalScale = 1.8f;
    public float drivingInScale = 1.4f;

    [SerializeField]
    private AudioSource happySound;
    [SerializeField]
    private AudioSource yeahSound;
    [SerializeField]
    private AudioSource byeSound;




    void Start()
    {
        animation.AddClip(waitingClip, waitingClip.name);
        animation.AddClip(wavingClip, wavingClip.name);
        ownTransform = transform;
        busTransform = Bus.GetInstance().GetTransform();


    }

    void Update()
    {
        ownTransform.LookAt(busTransform);
    }


    public void Wait(bool busIncoming)
    {
        if (busIncoming)
        {

            // Each of the two sounds is picked about half the time.
            AudioSource source = Random.Range(0f, 50f) > 25f ? happySound : yeahSound;
            source.Play();

        }
        else
        {
            byeSound.PlayDelayed(2);
        }


        ownTransform.localScale = Vector3.one * drivingInScale;
        animation.Play(waitingClip.name, PlayMode.StopAll);
    }

    public void Wave()
    {
        ownTransform.localScale = Vector3.one * normalScale;
        animation.Play(wavingClip.name, PlayMode.StopAll);
    }


}
