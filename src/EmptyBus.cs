using UnityEngine;

public class EmptyBus : DispatchingMonoBehaviour 
{
	#region ATTRIBUTES
	
	private BusFace face;
	private GasButton.ColorID currentGas;
	
	#endregion	
	
	#region MONO
	
	void Awake()
	{
		Material bodyMaterial = transform.Find("3D_bus_outside").renderer.material;
		Texture2D texture = SaveGame.GetBusTexture();
		if (texture != null)
		{
			// The saved texture replaces the body texture only when one exists; otherwise the
			// material's own texture stays.
			bodyMaterial.SetTexture("_MainTex", texture);
		}
		face = GetComponentInChildren<BusFace>();
		currentGas = GasButton.ColorID.none;	
	}
	
	#endregion
	
	#region METHODS

	/// <summary>
	/// this sends a message to the scrip MiniGame5Game and that
	/// scrip raised an event to the GasPump class
	/// </summary>
	void OnPositionReached()
	{
		DispatchMessage("OnPositionReached", null);
	}
	
	/// <summary>
	/// sends the bus smoothly to a position
	/// sending OnPositionReached, so the GasPump starts
	/// </summary>
	public void MoveTo(Vector3 position)
	{
		iTweenParams iTweenParams = new iTweenParams();
		iTweenParams.position = position;
		iTweenParams.time = 3;
		iTweenParams.easeType = iTween.EaseType.easeOutCubic;
		iTweenParams.onCompleteTarget = gameObject;
		// iTween calls OnPositionReached on this object when the move ends; that method
		// re-dispatches it to listeners.
		iTweenParams.onComplete = "OnPositionReached";
		
		iTween.MoveTo(gameObject, iTweenParams.ToHash());
	}
	
	/// <summary>
	/// this should be always when the fill count hits some value
	/// so we know the bus has started filling
	/// </summary>
	public void TurnHappy()
	{
		// Called from Minigame5Game.FillBus, a quarter second after correct filling starts.
		face.TurnLoopHappy();
	}
	
	public void TurnSad()
	{
		face.StartAnimation(BusState.sad);
	}
	
	#endregion
}
