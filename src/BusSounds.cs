/*
 * Plays engine and event sounds for the bus. Start subscribes to crash, bump and stop events and
 * starts both engine loops; each frame the speed ratio sets the stationary loop's volume and
 * pitch.
 */
using UnityEngine;

public class BusSounds : MonoBehaviour {

    Bus bus;
    public AudioSource stationarySound;
    public AudioSource drivingSound;
    public AudioSource crashSound;
    public AudioSource doorSound;
    public AudioSource bumpSound;
    public AudioVolumeControl stationaryVolumeControl;
    public AudioVolumeControl drivingVolumeControl;

    public float relativeStationaryVolume = 0.3f;
    public float relativeDrivingVolume = 0.16f;
    bool wasDriving;
    float maxSpeed;
    Car car;

    public float minEngineVolume = 0.2f;

    void Start() {
        bus = Bus.GetInstance();
        this.car = bus.GetComponent<Car>();
        bus.onCrash += OnCrash;
        // Read once; Update divides the car's velocity by it every frame.
        maxSpeed = this.bus.GetMaxSpeed();

        stationarySound.Play();
        drivingSound.Play();

        stationaryVolumeControl = stationarySound.GetComponent<AudioVolumeControl>();
        drivingVolumeControl = drivingSound.GetComponent<AudioVolumeControl>();

        

        stationaryVolumeControl.SetRelativeVolume(relativeStationaryVolume);
        drivingVolumeControl.SetRelativeVolume(0);

        StopSituation.onBusStoppedAny += OnBusStoppedAny;
        bus.onShakeFromBump += OnShakeFromBump;
    }

    void OnShakeFromBump() {
        bumpSound.Play();
    }

    void OnBusStoppedAny(StopSituation situation) {
        // Only stops of the BusStop type play the door sound.
        if (situation.GetSituationType() == StopSituation.SituationType.BusStop) {
            doorSound.Play();
        }
    }

    void OnCrash() {
        crashSound.Play();
    }

    void OnDestroy() {
        StopSituation.onBusStoppedAny -= OnBusStoppedAny;
    }

    void Update() {
        // 0 when stopped, 1 at the bus's max speed.
        float busSpeed = car.GetVelocity() / maxSpeed;
        float inverseBusSpeed = 1 - busSpeed;

        float driveVolumeMultiplier = busSpeed;

        float stationaryVolume = inverseBusSpeed * relativeStationaryVolume;
        // With defaults the raw value runs from 0.3 at rest down to 0, so the 0.2 floor takes over
        // from about a third of max speed: at half speed 0.5 * 0.3 = 0.15 becomes 0.2.
        stationaryVolume = Mathf.Clamp(stationaryVolume, minEngineVolume, 1f);

        stationaryVolumeControl.SetRelativeVolume(stationaryVolume);
        drivingVolumeControl.SetRelativeVolume(0);


        float minPitch = 0.8f;
        float maxPitch = 1.5f;
        // Pitch rises linearly with the speed ratio: 0.8 at rest, 1.15 at half speed, 1.5 at max.
        stationarySound.pitch = (1f - inverseBusSpeed) * (maxPitch - minPitch) + minPitch;
    }


}
