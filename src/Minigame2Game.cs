/*
 * Runs the tire-repair minigame as a chain of steps: bandage, then pump, then loading the driving
 * game. Each step is advanced by the OnNextStep event of the bandage or the pump. This object
 * listens to the bandage, the pump and the tire, and its methods carry the names of the messages
 * they dispatch. Those messages drive the steps in between: taking the bandage, covering the hole,
 * connecting the pipe, repairing the tire and disconnecting the pipe.
 */
using UnityEngine;

public class Minigame2Game : MonoBehaviour {
	
	Bandage bandage;
	Pump pump;
	FlatTire flateTire;
	PandaHand pandaHand;
	
	System.Action moveTarget;

	void Awake() {
		flateTire = GetComponentInChildren<FlatTire>();
		// Registered in Awake, so TireRepaired reaches this object whenever the tire finishes
		// inflating.
		flateTire.AddEventListener(gameObject);
		
		pandaHand = GetComponentInChildren<PandaHand>();
	}

	void Start () {
		StartBandageStep();
	}
	

	void Update()
	{
	}
	
	void StartBandageStep ()
	{
		bandage = GetComponentInChildren<Bandage>();
		bandage.OnNextStep += StartPumpStep;
		bandage.AddEventListener(gameObject);
		
		Drag drag = bandage.GetComponent<Drag>();
		// The drag projects through the minigame's child camera instead of the drag's default.
		drag.overrideCamera = GetComponentInChildren<Camera>();
		
		// Parenting happens after Bandage.Awake has saved its scene placement, which CoverHole
		// later returns to.
		BandageTieToPandaHand();
		
		pandaHand.Show(bandage.gameObject);
	}
	
	void StartPumpStep ()
	{
		pump = GetComponentInChildren<Pump>();
		pump.AddEventListener(gameObject);
		pump.OnNextStep += EndStep;
		ConnectPipeToFlatTire();
	}
	
	void BandageTieToPandaHand ()
	{
		Transform anchor = pandaHand.transform.Find("Sprite/anchor");
		bandage.transform.parent = anchor;
		bandage.transform.localPosition = Vector3.zero;
	}
	
	void BandageTaken()
	{
		pandaHand.Take();
	}
	
	void OnHoverHole()
	{
		bandage.CoverHole();
	}
	
	void ConnectPipeToFlatTire()
	{
		pump.ConnectPipe(flateTire);
	}
	
	void OnPumpPipeConnected()
	{
		pump.ActivateHandle();
	}
	
	void OnPumpPipeDisconnected()
	{
		moveTarget = pump.Dispose;
		// Once the pipe has left, the driving game loads four seconds later.
		Invoke("EndStep",4f);
	}
	
	void TireRepaired()
	{
		pump.DeactivateHandle();
		pump.DisconnectPipe();
	}
	
	
	private void EndStep()
	{
		PandaBusLoader.LoadDrivingGame(false);
	}
}
