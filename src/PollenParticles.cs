/*
 * Plays its particle system while the bus is above half its max speed outside a tunnel and stops
 * it otherwise; the isPlaying checks avoid restarting it each frame.
 */
using UnityEngine;

public class PollenParticles : MonoBehaviour {

    Bus bus;
    ParticleSystem ownParticles;

    void Start() {
        bus = Bus.GetInstance();
        ownParticles = particleSystem;
    }


    void Update() {
        if (this.bus.GetSpeed() > 0.5f * this.bus.GetMaxSpeed() && !TunnelMarker.IsBusInTunnel()) {
            if (!this.ownParticles.isPlaying) {
                this.ownParticles.Play();
            }
        } else {
            if (this.ownParticles.isPlaying) {
                this.ownParticles.Stop();
            }
        }
    }
}
