/*
 * Coordinates a crossing where an AI car and the bus take turns, driven by events from the stop
 * situations. Touching a situation blinks all lights orange and starts a repeating ding. Driving
 * in turns all lights red and sends the car toward a random other situation. The bus stopping
 * gives the car green, and once the car has crossed, the bus's light turns green and its situation
 * is released.
 */
using System.Collections.Generic;
using UnityEngine;

public class CarCrossing : MonoBehaviour {

	[SerializeField]
	private List<StopSituation> stopSituations;

	[SerializeField]
	private List<TrafficLight> trafficLights;

	[SerializeField]
	private Patch patch;

	[SerializeField]
	private AudioSource dingSound;

	public float dingInterval = 1f;

	private AIVehicle aiVehicle;
	private StopSituation currentSituation;

	private TrafficLight carLight;
	private TrafficLight busLight;

	// Use this for initialization
	void Start () {

		aiVehicle = AIVehicle.GetInstance();

		patch.onActiveChange += OnPatchActiveChange;

		stopSituations.ForEach(s => s.onBusStopped += OnBusStopped);
		stopSituations.ForEach (s => s.onBusDrivingIn += OnBusDrivingIn);
		stopSituations.ForEach (s => s.onBusTouch += OnBusTouch);
		stopSituations.ForEach (s => s.onBusLeave += OnBusLeave);

		trafficLights.ForEach (t => t.SetColor(TrafficLight.LightColor.Green, 0));

	}

	void OnPatchActiveChange (Patch patch, bool active) {
		stopSituations.ForEach(s => s.Toggle(active));
	}

	void PlayDing () {
		dingSound.Play();
		// Reschedules itself, so the ding repeats every dingInterval seconds until CancelInvoke
		// stops it.
		Invoke("PlayDing", dingInterval);
	}

	void OnBusTouch (StopSituation situation) {

		trafficLights.ForEach (t => t.SetColor (TrafficLight.LightColor.Orange, 0));

		foreach (StopSituation s in stopSituations) {
			if (s != situation) {
				s.Toggle(false);
			}
		}

		PlayDing();
	}

	void OnBusLeave (StopSituation situation) {
		CancelInvoke("PlayDing");
		dingSound.Stop();
	}

	void OnBusDrivingIn (StopSituation situation) {

		currentSituation = situation;

		// Targets exclude the bus's own situation, so with fewer than three situations the second
		// pick below has an empty list to choose from.
		List<StopSituation> availableTargets = new List<StopSituation> ();
		StopSituation s;
		for (int i = 0; i < stopSituations.Count; i++) {
			s = stopSituations[i];
			if (s != situation)
				availableTargets.Add(s);

			// Light i belongs to stop situation i, so trafficLights needs at least as many entries
			// as stopSituations.
			trafficLights[i].SetColor(TrafficLight.LightColor.Red, 1f);
		}


		// get a stopsituation?
		int index = Mathf2.BetterRandomInt(0, availableTargets.Count - 1);
		StopSituation target = availableTargets[index];
		availableTargets.RemoveAt(index);

		// second stopsit for guide
		int index2 = Mathf2.BetterRandomInt(0, availableTargets.Count - 1);
		StopSituation target2 = availableTargets[index2];

		Vector3 targetPosition = target.GetStopPosition();
		// This is the difference of two positions, a direction vector from the drive-in point to
		// the stop point, not a world point.
		Vector3 driveInPosition = target.GetStopPosition() - target.GetDriveInPosition();

		aiVehicle.WaitForCrossing(targetPosition, driveInPosition, target2);
		// Subscribed on each drive-in and removed again in OnAIVehicleCrossed, so the handler runs
		// once per crossing.
		aiVehicle.onAIVehicleCrossed += OnAIVehicleCrossed;

		int stopIndex = stopSituations.IndexOf(target);
		carLight = trafficLights[stopIndex];

		CancelInvoke("PlayDing");
		dingSound.Stop();

	}

	void OnAIVehicleCrossed (AIVehicle vehicle) {
		// Release runs one second later, after the car's light has started fading to red.
		Invoke("Release", 1);
		aiVehicle.onAIVehicleCrossed -= OnAIVehicleCrossed;
		carLight.SetColor(TrafficLight.LightColor.Red, 1f);
	}

	void Release () {

		// once ai has crossed bus may cross, also indicate with light

		StopSituation s;
		for (int i = 0; i < stopSituations.Count; i++) {
			s = stopSituations[i];
			if (s == currentSituation) {
				busLight = trafficLights[i];
				// The bus's light turns green a further second after Release.
				Invoke("TurnGreen", 1f);
			}
			else {
				trafficLights[i].SetColor(TrafficLight.LightColor.Red, 1f);
			}
		}

		currentSituation.Release();
		currentSituation = null;

	}

	void TurnGreen () {
		busLight.SetColor(TrafficLight.LightColor.Green, 1f);
	}

	/// <summary>
	/// Depends on carLight having been set by an earlier OnBusDrivingIn.
	/// </summary>
	void OnBusStopped (StopSituation situation) {
		// bus stopped in crossing intro

		// green light for ai
		carLight.SetColor(TrafficLight.LightColor.Green, 1f);

		// ai is cross
		aiVehicle.StartCrossing();

	}

	// Update is called once per frame
	void Update () {
	
	}
}
