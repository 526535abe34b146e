/*
 * Keeps a pooled building out of sight until it is placed. Awake parks it 5000 units above its
 * scene spot. AttachTo takes it from the pool and copies a placeholder's pose, and Detach returns
 * it and parks it again.
 */
using UnityEngine;





public class Building : MonoBehaviour {
	
	[SerializeField]
	private BuildingSize size;

	public int poolGroup = -1;

	public int typeId = -1;

	private Transform ownTransform;
	
	private Vector3 hiddenPosition;

	public enum BuildingSize {
		Large,
		Small
	}

	void Awake() {
		ownTransform = transform;
		// This is computed once, so every Detach returns the building to the same parked spot,
		// however often it has been moved.
		hiddenPosition = ownTransform.position + new Vector3(0, 5000, 0);
		ownTransform.position = hiddenPosition;
	}

	void Start () {
	}

	void OnDrawGizmos() {
		Vector3 boxOffset = Vector3.zero;
		Vector3 boxScale = Vector3.zero;

		// For Small, the outline is a 12-unit cube centred 6 up and 6 back, spanning local y 0 to
		// 12 and z -12 to 0. Large uses 18 and 9 in the same way.
		switch (size) {
		case BuildingSize.Small:
			boxOffset = new Vector3(0, 6, -6);
			boxScale = new Vector3(12, 12, 12);
			break;
		case BuildingSize.Large:
			boxOffset = new Vector3(0, 9, -9);
			boxScale = new Vector3(18, 18, 18);
			break;
		}
		

		Gizmos.DrawWireCube(transform.TransformPoint(boxOffset), boxScale);
	}
	
	public void AttachTo (Placeholder placeHolder) {
		BuildingPool.MakeUnAvailable(this);
		
		Transform placeHolderTransform = placeHolder.GetTransform();
		
		ownTransform.position = placeHolderTransform.position;
		ownTransform.rotation = placeHolderTransform.rotation;
	}
	
	public void Detach () {
		BuildingPool.MakeAvailable(this);
		ownTransform.position = hiddenPosition;
	}
	
	public BuildingSize GetSize() {
		return size;
	}
	
}
