/*
 * Marks one place at a bus stop where an animal can wait: Claim stores the waiting animal, Release
 * clears it, and a null from GetAnimal means the spot is free, while an editor-only gizmo draws a
 * cube above it.
 */
using UnityEngine;

public class BusStopAnimalSpot : MonoBehaviour {

    [SerializeField]
    BusStop busStop;

    Transform ownTransform;

    DrivingGameAnimal animal;

    void Awake() {
        ownTransform = transform;
    }

    public BusStop GetBusStop() {
        return busStop;
;    }

    // Use this for initialization
    void Start() {

    }

    void OnDrawGizmos() {
        if(Application.isPlaying)
            return;

        Gizmos.DrawCube(transform.position + transform.up, Vector3.one * 2);
    }

    // Update is called once per frame
    void Update() {
    
    }

    public Transform GetTransform() {
        return ownTransform;
    }

    public DrivingGameAnimal GetAnimal() { 
        return animal;
    }

    public void Claim(DrivingGameAnimal _animal) {
        animal = _animal;
    }

    public void Release() {
        animal = null;
    }
}
