/*
 * Runs a drawbridge crossing. When the bus stops at one of the stop situations, both bridges rise,
 * the boat animation and sounds play, and the bridges lower 6.5 seconds later. The stopping
 * situation is released once both bridges are down. Events from either bridge share one countdown,
 * so each phase advances only after both report. Patch activation toggles every stop situation.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BoatCrossing : MonoBehaviour
{
	[SerializeField] private Animation boatAnimation;
	[SerializeField] DrawBridge bridgeA;
	[SerializeField] DrawBridge bridgeB;
	public Patch patch;
	public List<StopSituation> stopSituations;

	private Transform busTransform;
	private Bus bus;
	private StopSituation inSituation;
	/// <summary>
	/// Set to 2 before each raise and each lower, one per bridge; for example, two onBridgeUp calls
	/// take it 2→1→0, and only the second starts the boat.
	/// </summary>
	private int waitingCount;
	public List<ParticleSystem> boatParticleSystems;

	AudioSource boatPassing;
	AudioSource boatHorning;
	AudioSource bridgeOpen;
	AudioSource bridgeClose;

	void Awake() {
		boatPassing = transform.Find("boatPassingSound").audio;
		boatHorning = transform.Find("boatHornSound").audio;
		bridgeOpen = transform.Find("bridgeOpenSound").audio;
		bridgeClose = transform.Find("bridgeCloseSound").audio;
	}
	void Start ()
	{
		bus = Bus.GetInstance();
		busTransform = bus.GetTransform();
		stopSituations.ForEach(s => s.onBusStopped += OnBusStopped);
		stopSituations.ForEach(s => s.onBusTouch += OnBusTouch);
		patch.onActiveChange += OnPatchActiveChange;
		patch.onBusExit += OnBusExitPatch;
		bridgeA.onBridgeUp += OnBridgeUp;
		bridgeB.onBridgeUp += OnBridgeUp;
		bridgeA.onBridgeDown += OnBridgeDown;
		bridgeB.onBridgeDown += OnBridgeDown;
	}

	void OnBusExitPatch(Patch patch) {
	}

	void OnPatchActiveChange(Patch patch, bool active)
	{
		stopSituations.ForEach(s => s.Toggle(active));
	}

	/// <summary>
	/// Turns off every other situation, leaving only the touched one live.
	/// </summary>
	void OnBusTouch(StopSituation situationIn) {
		foreach (StopSituation s in stopSituations)
		{
			if (s != situationIn)
			{
				s.Toggle(false);
			}
		}
	}

	void OnBusStopped(StopSituation situation)
	{
		inSituation = situation;
		waitingCount = 2;
		bridgeA.Raise();
		bridgeB.Raise();
		if (bridgeOpen != null) {
			bridgeOpen.Play();
		}
	}

	void OnBridgeUp() {
		waitingCount --;
		if (waitingCount == 0) { MoveBoat(); }
	}

	void OnBridgeDown() {
		waitingCount --;
		if (waitingCount == 0) { Continue(); }
	}

	void MoveBoat() {
		boatParticleSystems.ForEach(p => p.Play());
		boatAnimation.Play();
		if (boatPassing != null)  {
			boatPassing.PlayDelayed(1f);
		}
		if (boatHorning != null) {
			boatHorning.PlayDelayed(UnityEngine.Random.Range(2f,4f));
		}
		// Lower is called by name, so renaming it would stop the bridges closing.
		Invoke("Lower", 6.5f);
	}

	void Lower() {
		waitingCount = 2;
		bridgeA.Lower();
		bridgeB.Lower();
		if (bridgeClose != null) {
			bridgeClose.Play();
		}
	}

	void Continue() {
		boatParticleSystems.ForEach(p => p.Stop());
		// Releases the situation stored by OnBusStopped.
		inSituation.Release();
	}

	void Update ()
	{
		
	}
}
