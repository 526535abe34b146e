/*
 * Marks a place at a zebra crossing where an animal can stand, holding the crossing and a target
 * spot; Claim stores the occupying animal, Release clears it, and a null from GetAnimal means the
 * place is free.
 */
using UnityEngine;

public class ZebraAnimalSpot : MonoBehaviour {

    Transform ownTransform;

    DrivingGameAnimal animal;

    [SerializeField]
    Transform targetSpot;

    [SerializeField]
    ZebraCrossing zebraCrossing;

    void Awake() {
        ownTransform = transform;
    }

    // Use this for initialization
    void Start() {

    }

    void OnDrawGizmos() {
        // Editor lines: one unit straight up from the spot, and from the spot to its target.
        Debug.DrawLine(transform.position, transform.position + new Vector3(0, 1, 0), Color.magenta);
        Debug.DrawLine(transform.position, targetSpot.position, Color.magenta);
    }

    // Update is called once per frame
    void Update() {

    }

    public Transform GetTransform() {
        return ownTransform;
    }

    public Transform GetTargetSpot() {
        return targetSpot;
    }

    public ZebraCrossing GetZebraCrossing() {
        return zebraCrossing;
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
