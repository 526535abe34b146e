using UnityEngine;

public class LevelBar : DispatchingMonoBehaviour {
	
	#region CONSTANTS
	private const float TIME_DELAY = 0.5f;
	private const float MAX_START_LIFETIME = 10;
	#endregion
	
	#region PUBLIC_VARIABLES
	public Material[] colors;
	public float timeToFill;
	#endregion	
	
	#region PRIVATE_VARIABLES
	private Transform gas;
	private float timeSpent;
	private float timeDelay; //a delay if the soul partner decides to stop filling before the sound of full Tank Gas reach!
	private AudioSource sound;
	private Vector3 topPosition;
	private float height;
	private ParticleSystem particleSystem;
	private Transform animatedGas;
	private bool isFilling;
	private bool isFull;
	
	#endregion
	
	#region MONO
	void Awake()
	{
		gas = transform.Find("Gas");
		sound = GetComponentInChildren<AudioSource>();
		particleSystem = GetComponentInChildren<ParticleSystem>();
		animatedGas = transform.Find("3D_ani_gas_add");
	}
	
	void Start () 
	{	
	}
	
	void Update () {
		if (isFilling)
		{
			FillingBar();
		}
	
	}
	#endregion	
	
	#region METHODS
	
	public void StartFilling()
	{
		//cancel invokation to stop gas filled
		if (IsInvoking("DelayStopFilling"))
			CancelInvoke("DelayStopFilling");
		isFilling = true;
		sound.Play();
	}
	
	public void StopFilling()
	{
		// The stop delay is the fill progress since the last start, at most TIME_DELAY; after 0.2
		// of the tank the bar keeps filling 0.2 s more, after longer fills 0.5 s.
		float time = Mathf.Clamp(timeDelay, 0, TIME_DELAY);
		Invoke("DelayStopFilling", time);
	}
	
		#region INVOKES
	
		private void DelayStopFilling()
		{
			sound.Stop();
			isFilling = false;
			timeDelay = 0;
		}
	
		#endregion
	
	/// <summary>
	/// used to fill the gas with easy and countf style
	/// </summary>
	private void FillingBar()
	{
		// The fraction of the tank filled this frame: with timeToFill 4 and a 0.02 s frame, the
		// ratio is 0.005.
		float ratio = Time.deltaTime/timeToFill;
			
		timeDelay += ratio;
		
		//gas increments scale in Y till it fills the bars
		gas.transform.localScale += new Vector3(0, ratio, 0);
		
		// Half the scale growth is added to the position so the bar grows upward from a fixed
		// bottom.
		float offset = ratio/2;
		//...if scale increments, the pivot woun't make it from the same point where it started so it matches here
		gas.transform.localPosition += new Vector3(0, offset, 0);
		
		animatedGas.transform.position += new Vector3(0, transform.lossyScale.y*ratio, 0);
		
		timeSpent += Time.deltaTime;
		
		particleSystem.startLifetime = timeSpent * 0.5f;

		// isFull makes the full-tank message fire only once, even though Update keeps calling this
		// until the delayed stop lands.
		if (timeSpent >= timeToFill && !isFull)
		{
			DispatchMessage("OnTankFullOfGas", null);
			StopFilling();
			isFull = true;
		}
	}

	#region GETTERS_AND_SETTERS
	public bool IsFull
	{
		get{return isFull;}
	}
	
	#endregion
	#endregion
}
