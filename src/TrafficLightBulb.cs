/*
 * Fades a bulb's texture plane on or off by tweening its colour alpha to 1 or 0 with iTween, which
 * calls ColorUpdate on each step.
 */
using UnityEngine;

[RequireComponent(typeof(TexturePlane))]
public class TrafficLightBulb : MonoBehaviour {

	[SerializeField]
	private TrafficLight.LightColor color;

	private TexturePlane plane;

	private bool on = true;

	void Awake () {
		plane = GetComponent<TexturePlane>();
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public bool IsOn () {
		return on;
	}

	public void Toggle (bool _on, float time) {

		// Set at once, before the fade ends, so IsOn reports the target state that Blink relies
		// on.
		on = _on;

		if (color == TrafficLight.LightColor.Green && on)
			Debug.Log ("green turning on");

		Color to = plane.color;
		to.a = on ? 1f : 0f;

		iTweenParams p = new iTweenParams();
		p.from = plane.color;
		p.to = to;
		p.time = time;
		p.easeType = iTween.EaseType.easeOutCubic;
		p.onUpdateTarget = this.gameObject;
		p.onUpdate = "ColorUpdate";


		iTween.ValueTo(this.gameObject, p.ToHash());
	}

	void ColorUpdate (Color c) {
		plane.color = c;
	}
}
