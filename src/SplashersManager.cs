/*
 * Runs the foam-washing step. InitStep listens to each child splasher, gives it the bubble
 * manager's foam, and enables it. Each squirt tick removes one bubble. When cleaning completes,
 * every splasher stops and the next step follows two seconds later.
 */
using UnityEngine;
using System.Collections.Generic;

public class SplashersManager : StepStateDispatcher 
{
	#region ATTRIBUTES
	
	private Splasher[] splashers;
	private List<Splasher> splashersLeft;
	private BubbleManager bubblesManager;

	#endregion
	
	#region MONO
	
	void Awake()
	{
		splashers = GetComponentsInChildren<Splasher>();
		splashersLeft = new List<Splasher>(splashers);
		bubblesManager = UnityObjectHelper.FindObjectByType<BubbleManager>();
		bubblesManager.AddEventListener(gameObject);
	}
	
	void Start()
	{
	}
	
	void Update () 
	{
	}
	#endregion
	
	#region METHOD
	
	/// <summary>
	/// this has to be all together, cause once the splasher are found, you can call it any time
	/// </summary>
	public override void InitStep()
	{
		for (int i=0; 
			 i<splashers.Length; 
			 i++)
		{
			splashers[i].AddEventListener(gameObject);

			splashers[i].SetBubblesInZoe(bubblesManager.Foam);
			
			splashers[i].Activate(true);
		}
	}
	
	private void OnActivateSquirt(Splasher sender)
	{
		sender.RemoveFoam();
	}
	
	private void OnBubblesCleaningComplete()
	{
		for (int i=0; 
			 i<splashers.Length; 
			 i++)
		{
			splashers[i].Activate(false);
			// Activate(false) lets the spray fade out, and ForceStop cancels the pending squirt
			// chain.
			splashers[i].ForceStop();
		}
		Invoke("MoveToNextStep", 2);
	}
	#endregion
}
