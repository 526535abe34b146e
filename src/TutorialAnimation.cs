/*
 * Shows a steering tutorial once per run, only for the tutorial kind that matches
 * DrivingGame.steeringMode. The object waits at zero scale until the throttle button first turns
 * on. Two seconds later it restores its scale, loops its animation numLoops times and destroys
 * itself. From that first toggle on, the bus driving into any stop situation destroys it early,
 * and turning the inside camera on destroys it at any time. alreadyShown is static, so later
 * tutorials destroy themselves in Start.
 */
using System.Collections;
using UnityEngine;
public class TutorialAnimation : MonoBehaviour
{
    [SerializeField]
    private int numLoops = 2;
    public bool isTiltTutorial = false;
    private static TutorialAnimation instance;
    private static bool alreadyShown = false;
    private Vector3 origScale;
    void Awake()
    {
    }

    private void Show(bool on)
    {
        if (alreadyShown == false && on == true)
        {
            alreadyShown = true;
            //must set really here, because the event can come at other moments
            // due to the camera switch animation
            StopSituation.onBusDrivingInAny += OnBusDrivingIntoStopSituation;
            Invoke("PlayAnimation", 2);
        }
    }

    private void PlayAnimation()
    {
        instance.PlayAndDestroyAfterLoops(numLoops);
        NewGearShifter.GetInstance().onThrottleButtonToggle -= Show;
        this.transform.localScale = origScale;
    }

    void Start()
    {
        origScale = this.transform.localScale;

        bool needTutorial = false;

        // A tilt tutorial is needed only in Tilt mode, and a non-tilt one only outside it.
        if (DrivingGame.steeringMode == DrivingGame.SteeringMode.Tilt &&
            isTiltTutorial == true)
            needTutorial = true;
        else if (DrivingGame.steeringMode != DrivingGame.SteeringMode.Tilt &&
            isTiltTutorial == false)
            needTutorial = true;


        if (alreadyShown || !needTutorial)
            GameObject.Destroy(gameObject);
        else
        {
            instance = this;
            NewGearShifter.GetInstance().onThrottleButtonToggle += Show;
            // Stays invisible until PlayAnimation restores the scale saved in Start.
            transform.localScale = Vector3.zero;
            BusInsideCamera.GetInstance().onToggleVisible += OnInsideCameraToggle;

        }




    }

    private void OnInsideCameraToggle(bool on)
    {
        if (!on)
            return;
        GameObject.Destroy(this.gameObject);
    }

    void OnBusDrivingIntoStopSituation(StopSituation situation)
    {
        CancelInvoke("PlayAnimation");
        GameObject.Destroy(this.gameObject);
    }



    void Update()
    {

    }

    private void PlayAndDestroyAfterLoops(int loop)
    {

        if (!animation.isPlaying)
        {
            animation.wrapMode = WrapMode.Loop;
            animation.Play();
            StartCoroutine("CountLoop", loop);
        }

    }

    private void PlayAndDestroyAfterSeconds(float seconds)
    {

        if (!animation.isPlaying)
        {
            animation.wrapMode = WrapMode.Loop;
            animation.Play();
            StartCoroutine("CountSeconds", seconds);
        }

    }

    private IEnumerator CountLoop(int loop)
    {
        // Each pass waits one clip length, so with numLoops 2 the object goes after two lengths.
        yield return new WaitForSeconds(animation.clip.length);
        loop--;
        if (loop > 0)
            StartCoroutine("CountLoop", loop);
        else
            GameObject.Destroy(this.gameObject);
    }

    private IEnumerator CountSeconds(float seconds)
    {
        yield return new WaitForSeconds(seconds);

        GameObject.Destroy(this.gameObject);
    }

    void OnDestroy()
    {
        // Removes all three handlers so the publishers stop calling into this destroyed object.
        NewGearShifter.GetInstance().onThrottleButtonToggle -= Show;
        StopSituation.onBusDrivingInAny -= OnBusDrivingIntoStopSituation;
        BusInsideCamera.GetInstance().onToggleVisible -= OnInsideCameraToggle;
    }
}
