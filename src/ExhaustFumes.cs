/*
 * Caches its transform and particle system and, each physics step, computes the linked car's
 * velocity as a fraction of its maxSpeed.
 */
using UnityEngine;

public class ExhaustFumes : MonoBehaviour {

    Transform ownTransform;
    public float minAngle = -90f;
    public float car2particleSpeed = 1f;
    public Car car;
    ParticleSystem ownParticleSystem;
    public float maxAngle;

    void Start() {
        ownTransform = transform;
        this.ownParticleSystem = this.particleSystem;
    }

    void FixedUpdate() {
        float speedRatio = car.GetVelocity() / car.maxSpeed;
    }
}
