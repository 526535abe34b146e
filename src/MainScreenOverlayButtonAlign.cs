/*
 * At start, shifts parentsButton left by the gap between this collider's left edge and the overlay
 * camera's left view edge, and promoScreen right by the gap between the collider's right edge and
 * the camera's right view edge.
 */
using UnityEngine;

public class MainScreenOverlayButtonAlign : MonoBehaviour {

	public GameObject parentsButton;
	public GameObject promoScreen;
	
	public Camera overlayCamera;
	
	// Use this for initialization
	void Start () {
		float camMinX = overlayCamera.ViewportToWorldPoint(Vector3.zero).x;
		float camMaxX = overlayCamera.ViewportToWorldPoint(Vector3.one).x;

		
		float buttonMinX = parentsButton.collider.bounds.min.x;
		float buttonMaxX = parentsButton.collider.bounds.max.x;
		Vector3 newButtonX = parentsButton.transform.position;
		Vector3 newPromoX = promoScreen.transform.position;
		// E.g. a collider min x of -4 and view min of -6 move the button 2 units left.
		newButtonX.x -= this.collider.bounds.min.x - camMinX;
		newPromoX.x += camMaxX - this.collider.bounds.max.x;
		
		parentsButton.transform.position = newButtonX;
		promoScreen.transform.position = newPromoX;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
