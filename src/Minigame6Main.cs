/*
 * Coordinates the painting minigame by listening for messages from the canvas, color pots, end
 * button and poster animation. Editing the canvas shows and enables the end button. Pressing it
 * shows the painted texture on the bus with particles and sounds, and five seconds later EndGame
 * saves the texture and loads the driving game. Tearing the poster resets the canvas and slides
 * the poster back from the restart point, re-enabling the end button once the move completes.
 */
using UnityEngine;

public class Minigame6Main : MonoBehaviour {
	
	PaintingCanvas canvas;
	ColorPot[] colorPots;
	EndPaintingButton endButton;
	ParticleSystem[] particles;
	AudioSource applaudSound;
	AudioSource boomSound;
	AudioSource busAliveSound;
	
	PotsManager potsHandler;
	PosterAnimationHandler animationHandler;
	
	Transform poster;
	Vector3 canvasInitialPosition;
	Vector3 canvasRestartPosition;
	
	void Awake(){
		canvas = GetComponentInChildren<PaintingCanvas>();
		// Each child registered here dispatches the messages handled by the methods below, such as
		// OnCanvasEdited and OnEndProcessCalled.
		canvas.AddEventListener( gameObject );
		
		colorPots = GetComponentsInChildren<ColorPot>();
		for( int i = 0; i < colorPots.Length; ++i ){
			colorPots[i].AddEventListener( gameObject );
		}
		
		endButton = GetComponentInChildren<EndPaintingButton>();
		endButton.AddEventListener( gameObject );
		
		particles = transform.Find("FX").GetComponentsInChildren<ParticleSystem>();
		
		applaudSound = transform.Find("SoundApplaud").audio;
		boomSound = transform.Find("SoundBoom").audio;
		busAliveSound = transform.Find("SoundBusAlive").audio;
		
		
		potsHandler = GetComponentInChildren<PotsManager>();
		animationHandler = GetComponentInChildren<PosterAnimationHandler>();
		animationHandler.AddEventListener( gameObject );
		
		poster = transform.Find("3D_customization_backgroud");
		
		// The poster's starting position is kept as the target that RestartNewDraw tweens back to.
		canvasInitialPosition = poster.position;
		canvasRestartPosition = transform.Find("restart_position").position;
	}
	
	// Use this for initialization
	void Start () {
		potsHandler.StartAnimation();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	
	void OnPaintingSelected( Texture2D brush ){
		canvas.ChangePainting( brush );
	}
	
	void OnErasingSelected( Texture2D brush ){
		canvas.ChangetoEraser( brush );
	}
	
	void OnCanvasEdited(){
		endButton.Show();
		endButton.Activate();
		endButton.ActivateShakeOnDraw();
	}
	
	void OnEndProcessCalled( EndPaintingButton sender ){
		sender.Deactivate();
		animationHandler.DeactivateTearingPaper();
		
		BusFace bus = GetComponentInChildren<BusFace>();
		Vector3 position = transform.Find("show_point").position;
		canvas.ShowPaintedTextureOn( bus, position );
		
		for( int i = 0; i < particles.Length; ++i ){
			particles[i].Play();
		}
		applaudSound.Play();
		boomSound.Play();
		busAliveSound.Play();
		
		Invoke("EndGame", 5);
	}
	
	void OnStartTearPaper(){
		endButton.Deactivate();
		endButton.DeactivateShakeOnDraw();
	}
	
	void OnTearingPaper(){
		canvas.ResetCanvas();
		RestartNewDraw();
	}
	
	void EndGame(){
		// The texture is kept across the scene load so that the one handed to SaveGame survives.
		Object.DontDestroyOnLoad( canvas.CustomizedTexture );
		SaveGame.SetBusTexture( canvas.CustomizedTexture );
		PandaBusLoader.LoadDrivingGame( false );
	}
	
	void RestartNewDraw(){
		poster.position = canvasRestartPosition;
		
		iTweenParams tweenParams = new iTweenParams();
		tweenParams.position = canvasInitialPosition;
		tweenParams.time = 1.0f;
		// onComplete names OnResetComplete on this object, so the end button is enabled only after
		// the one-second move.
		tweenParams.onComplete = "OnResetComplete";
		tweenParams.onCompleteTarget = gameObject;
		iTween.MoveTo( poster.gameObject, tweenParams.ToHash() );
	}
	
	void OnResetComplete(){
		endButton.Activate();
	}
}
