/*
 * Runs only in the editor, when execute is set, and moves the bus through test situations in a
 * cycle. First it moves the bus to a random waiting patch, then it drives into the current patch's
 * zebra crossing, then into its bus stop, and then it starts over. A step starts when
 * countDownTime reaches zero. It ends by resetting the countdown to 40, which happens when the
 * situation releases the bus, when the bus has both entered and exited entry markers, or at once
 * if the patch lacks the situation. iTween moves the bus while it is kinematic, and the tween
 * callbacks make it dynamic again.
 */
using UnityEngine;
using System.Collections.Generic;

public class PatchTester : MonoBehaviour
{


    private enum State
    {
        Zebra,
        BusStop,
        Switch,
    }
    private State state = State.BusStop;

    /// <summary>
    /// Counts frames, not seconds: the first step comes after 180 frames. Once the count passes
    /// zero it keeps falling, so nothing runs until a finished step sets it back to 40.
    /// </summary>
    private int countDownTime = 180;
    private StopSituation stop;

    [SerializeField]
    private bool execute;

    private int switchCount;
    void Start()
    {

        if (!Application.isEditor)
        {
            execute = false;
            Destroy(this);

        }
    }
    void Update()
    {
        countDownTime--;

        // state names the step just started, so BusStop leads to Switch, Switch to Zebra and Zebra
        // back to BusStop.
        if (countDownTime == 0 && execute)
        {
            switch (state)
            {
                case State.BusStop:
                    Switch();

                    break;
                case State.Switch:
                    Zebra();

                    break;
                case State.Zebra:
                    BusStop();

                    break;
            }
        }
    }


    void Zebra()
    {

        state = State.Zebra;

        Patch patch = Patch.GetCurrentPatch();

        ZebraCrossing zebra = patch.GetComponentInChildren<ZebraCrossing>();

        // A patch with no zebra crossing skips straight to the next countdown.
        if (zebra == null)
            SituationDone();
        else
            DriveIntoSituation(zebra.gameObject);
    }

    void BusStop()
    {
        state = State.BusStop;

        Patch patch = Patch.GetCurrentPatch();

        BusStop stop = patch.GetComponentInChildren<BusStop>();

        if (stop == null)
            SituationDone();
        else
            DriveIntoSituation(stop.gameObject);
    }

    void DriveIntoSituation(GameObject go)
    {
        stop = go.GetComponentInChildren<StopSituation>();


        Vector3 forward = stop.GetStopPosition() - stop.GetDriveInPosition();
        forward.Normalize();
        // The bus goes from the drive-in point to the stop point, and OnIn then hands it over to
        // the situation.
        TweenBus(stop.GetDriveInPosition() - forward * 0, stop.GetStopPosition(), "OnIn", false);


        Debug.LogWarning("DriveIntoSituation " + go);
    }
    private void OnIn()
    {
        Bus.GetInstance().rigidbody.isKinematic = false;
        stop.onBusRelease += SituationDone;
        stop.DriveInBus();

    }



    private void SituationDone()
    {
        // Unsubscribes so that later releases do not reset the countdown again; no situation was
        // driven into yet when the first patches have none.
        if (stop != null)
            stop.onBusRelease -= SituationDone;
        countDownTime = 40;

    }

    void Switch()
    {
        state = State.Switch;
        // Holding K loads the Gas5 minigame in place of a switch, and the countdown is then never
        // reset.
        NewGearShifter.GetInstance().SetPercentage(1);
        if (Input.GetKey(KeyCode.K))
        {

            PandaBusLoader.LoadMinigame(MinigameType.Gas5);
            return;
        }
        List<Patch> patches = Patch.GetWaitingPatches();
        int index = Mathf2.BetterRandomInt(0, patches.Count - 1);

        Patch switchTo = patches[index];

        List<EntryMarker> switchEntries = switchTo.GetAllEntries();


        index = switchTo.GetChosenEntry();
        EntryMarker to = switchEntries[index];
        // The bus starts 50 units along the chosen entry's forward direction and is tweened onto
        // the entry, facing toward it.
        Vector3 position = to.GetTransform().position + to.GetTransform().forward * 50;
        exited = false;
        entered = false;
        TweenBus(position, to.GetTransform().position, "OnAutoDriveComplete", true);
        EntryMarker.onBusExitAny += OnBusExit;

        EntryMarker.onBusEnterAny += OnBusEnter;
        switchCount++;
        Debug.Log("switchCount " + switchCount);

    }


    void OnAutoDriveComplete()
    {
        Bus.GetInstance().rigidbody.isKinematic = false;
    }

    void OnBusEnter(EntryMarker marker)
    {
        entered = true;

        // A switch ends only after both an entry and an exit event; Switch clears both flags, and
        // either handler may fire last.
        if (entered && exited)
        {
            EntryMarker.onBusExitAny -= OnBusExit;

            EntryMarker.onBusEnterAny -= OnBusEnter;

            countDownTime = 40;

        }

    }



    bool exited;
    bool entered;
    void OnBusExit(EntryMarker marker)
    {
        exited = true;
        if (entered && exited)
        {
            EntryMarker.onBusExitAny -= OnBusExit;

            EntryMarker.onBusEnterAny -= OnBusEnter;

            countDownTime = 40;

        }

    }

    void OnBusEnterAny(Patch patch, EntryMarker marker)
    {


    }

    void TweenBus(Vector3 from, Vector3 to, string callback, bool updateForward)
    {
        iTween.Stop(Bus.GetInstance().gameObject);
        Vector3 forward = to - from;
        forward.Normalize();
        // When updateForward is false, the bus keeps its current heading.
        Bus.GetInstance().SetPosition(from, updateForward ? forward : Bus.GetInstance().GetTransform().forward);
        Bus.GetInstance().rigidbody.isKinematic = true;

        iTweenParams param = new iTweenParams();
        param.position = to;
        param.time = .7f;
        param.onCompleteTarget = this.gameObject;
        param.onComplete = callback;
        Debug.LogWarning("TweenBus from " + from);
        Debug.LogWarning("TweenBus to " + to);
        Debug.LogWarning("TweenBus forward " + Bus.GetInstance().transform.forward);
        iTween.MoveTo(Bus.GetInstance().gameObject, param.ToHash());



    }
}
