using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A two-ended pooled piece that is attached by a random end and reports where the next piece
/// should attach.
/// </summary>
public class PatchConnectionPiece : MonoBehaviour {

	public delegate void OnActiveChange (PatchConnectionPiece connectionPiece, bool active);

	public event OnActiveChange onActiveChange;

	[SerializeField]
	private EntryMarker entryA;

	[SerializeField]
	private EntryMarker entryB;

	private Transform ownTransform;
	private bool active;
	private static List<PatchConnectionPiece> availablePieces;

	void Awake () {

		if (availablePieces == null) {
			availablePieces = new List<PatchConnectionPiece>();
		}

		availablePieces.Add(this);
	}

	// Use this for initialization
	void Start () {
		ownTransform = transform;

	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Attach and position the patch as closely to the given worldposition and forward rotation
	/// </summary>
	public void AttachAndActivate (Vector3 worldPosition, Vector3 forward, out Vector3 nextWorldPosition, out Vector3 nextForward) {

		active = true;

		availablePieces.Remove(this);

		forward.y = 0;
		forward.Normalize();

		// An inclusive range of 0 to 1 gives an even choice of the two ends.
		EntryMarker marker = Mathf2.BetterRandomInt(0, 1) > 0 ? entryA : entryB;
		EntryMarker nextEntryMarker = marker == entryA ? entryB : entryA;

		// match rotation from external forward to internal backward
		Transform entryTransform = marker.GetTransform();
		float angle = Vector3.Angle(forward, -entryTransform.forward);
		Debug.Log("PatchConnectionPiece: AttachAndActivate " + angle + " " + this.name);

		// Same signed-yaw rule as Patch.AttachAndActivate: the cross product's y gives the
		// direction.
		Vector3 crossVec = Vector3.Cross(forward, -entryTransform.forward);
		if (crossVec.y > 0)
			angle = -angle;
		ownTransform.Rotate(0, angle, 0);

		// match position from external startposition to internal startposition
		Vector3 distance = worldPosition - entryTransform.position;

		ownTransform.Translate(distance, Space.World);

		// Read after rotating and moving, so these are the other end's final world values.
		nextForward = nextEntryMarker.GetTransform().forward;
		nextWorldPosition = nextEntryMarker.GetTransform().position;

		if (onActiveChange != null)
			onActiveChange(this, true);

	}

	/// <summary>
	/// Determines whether this connection piece is activated.
	/// </summary>
	public bool IsActivated () {
		return active;
	}

	/// <summary>
	/// Moves the connection piece away and puts it available for respawning
	/// </summary>
	public void DeActivate () {
		Debug.Log("Patch Connection Piece: DeActivate ");
		active = false;
		ownTransform.position = new Vector3(0, 5000, 0);
		availablePieces.Add(this);
		if (onActiveChange != null)
			onActiveChange(this, false);

	}

	public static PatchConnectionPiece GetAvailablePiece () {
		return null;
	}

	void OnDestroy () {
		availablePieces.Remove(this);
	}

}
