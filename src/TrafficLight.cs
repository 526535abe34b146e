/*
 * Drives three bulbs as one light: SetColor fades the chosen bulb on and the rest off over the
 * given time, and orange blinks.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrafficLight : MonoBehaviour {

	public enum LightColor {

		Red,
		Orange,
		Green,
		None,
	}
	
	[SerializeField]
	private TrafficLightBulb red;

	[SerializeField]
	private TrafficLightBulb orange;

	[SerializeField]
	private TrafficLightBulb green;

	private Dictionary<LightColor, TrafficLightBulb> bulbs;

	void Awake () {
		bulbs = new Dictionary<LightColor, TrafficLightBulb>();
		bulbs[LightColor.Red] = red;
		bulbs[LightColor.Orange] = orange;
		bulbs[LightColor.Green] = green;
	}

	// Use this for initialization
	void Start () {
	
	}

	public void SetColor (LightColor c, float time) {

		foreach(KeyValuePair<LightColor, TrafficLightBulb> kvp in bulbs) {
			kvp.Value.Toggle(kvp.Key == c ? true : false, time);
		}

		// Cancels any earlier blink so leaving orange stops it; None matches no bulb, turning all
		// three off.
		CancelInvoke("Blink");

		if (c == LightColor.Orange)
			Blink();

	}

	void Blink () {

		// Toggles orange every half second with a 0.1 second fade until SetColor cancels it.
		Invoke("Blink", 0.5f);
		TrafficLightBulb orange = bulbs[LightColor.Orange];
		orange.Toggle(!orange.IsOn(), 0.1f);

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
