/*
 * Back control: the Escape key and touches both go through OnTouch, which raises onClick and loads
 * the splash scene.
 */
using UnityEngine;

public class DrivingGameBackButton : MonoBehaviour {

	public delegate void OnClick();
	public event OnClick onClick;

	[SerializeField]
	private Renderer graphic;

	private bool clicked;
	
	void Start () {	
	}

	void Update () {
		if (Input.GetKeyUp(KeyCode.Escape)) {
			OnTouch(null);
		}
	}

	void OnTouch(UnityInputDetectorTouch touch) {
		// Nothing here clears clicked, so only the first press acts.
		if (clicked) {
			return;
		}
		clicked = true;
		if (onClick != null) {
			onClick();
		}
		PandaBusLoader.LoadSplash();
	}

	public void Toggle (bool on) {
		graphic.enabled = on;
	}


}
