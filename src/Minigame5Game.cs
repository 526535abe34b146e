using UnityEngine;

/// <summary>
/// Creator doesnt implement StepStateDispatcher because this is the first game/minigame
/// that is called, so there is nothing else after this moment
/// </summary>
public class Minigame5Game : MonoBehaviour 
{
	
	/// <summary>
	/// variables
	/// </summary>
	
	#region VARIABLES

	private EmptyBus bus;
	private LevelBar bar;
	private GasPump pump;
	private Vector3 busMovePoint;
	
	private AudioSource applaudSound;
	private ParticleSystem[] confetti;
	
	#endregion
	
	#region MONO
	void Awake()
	{
		bus = GetComponentInChildren<EmptyBus>();
		bus.AddEventListener(gameObject);
		bar = GetComponentInChildren<LevelBar>();
		bar.AddEventListener(gameObject);
		pump = GetComponentInChildren<GasPump>();
		pump.AddEventListener(gameObject);
		//referencia a animacion de llegada del bus
		busMovePoint = transform.Find("pump_point").position;	
		
		//SOUND
		applaudSound = transform.Find("SoundApplaud").audio;
		//confitti
		confetti = transform.Find("FX/Confitti").GetComponentsInChildren<ParticleSystem>();
	}
	
	/// <summary>
	/// Use this for initialization
	/// </summary>
	void Start () 
	{
		bus.MoveTo(busMovePoint);
		// Shaders are warmed up once, while the bus is driving in.
		Shader.WarmupAllShaders();
	}
	
	void Update () {
	
	}
	#endregion
	
	#region EVENT_MANAGERS
	
	/// <summary>
	/// tell pump to connect
	/// </summary>
	void OnPositionReached()
	{
		pump.StartService();
	}
	
	/// <summary>
	/// pump connects
	/// </summary>
	void OnPipeConnected()
	{
		pump.ActivateAllGasButtons();
		pump.EnlightButtons();//instrucciones de "elija una opcion" correcta
	}
	
	/// <summary>
	/// un plug that pipo
	/// </summary>
	void OnPipeUnplug()
	{
		pump.DeactivateGasButtons();
	}
	
	/// <summary>
	/// elijio la opcion correcta por que los botons se apagan
	/// </summary>
	void OnGasSelected()
	{
		pump.LightOffButtons();
	}
	
	/// <summary>
	/// fin del juego
	/// </summary>
	void OnTankFullOfGas()
	{
		applaudSound.Play();
		for (int i=0;
			 i<confetti.Length;
			 i++)
		{
			confetti[i].Play();
		}
		
		pump.StopService();
		// Five seconds lets the applause and confetti play before the driving game loads.
		Invoke("EndGame", 5);
	}
	
	/// <summary>
	/// si le pega a el boton bueno y prende la bomba
	/// </summary>
	void OnFillingCorrectGas()
	{
		// The happy face appears only if the button is held for at least 0.25 s.
		Invoke("FillBus", 0.25f);
		bar.StartFilling();
	}
	
	/// <summary>
	/// si deja de presionar
	/// </summary>
	void OnStopFilling()
	{
		if (!bar.IsFull)
		{
			// A release within 0.25 s only cancels the pending happy face; a later release turns
			// the bus sad.
			if (IsInvoking("FillBus"))
				CancelInvoke("FillBus");
			else
				bus.TurnSad();
			// The stop is ignored once the bar is full, so a full tank never turns the bus sad.
			bar.StopFilling();
		}
	}
	#endregion
	
	#region METHODS
	
	
	#region INVOKES
	//bus llegó y está cargado?
	private void FillBus()
	{
		bus.TurnHappy();
	}
	
	private void EndGame()
	{
		PandaBusLoader.LoadDrivingGame(false);
	}
	#endregion
	#endregion
}
