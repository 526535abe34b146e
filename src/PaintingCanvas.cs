using UnityEngine;
using System.Collections;

/// <summary>
/// Holds the paintable copy of the skin texture and forwards touches to Painting3D, as a paint or
/// erase stroke.
/// </summary>
public class PaintingCanvas : DispatchingMonoBehaviour {
	
	enum PaintingMode{
		erasing,
		painting
	}
	
	[SerializeField]
	Texture2D origTexture;
	
	public Texture2D origLineup;
	
	[SerializeField]
	Texture2D customizedTexture;
	
	PaintingMode mode;
	Painting3D painting;
	
	bool touching;
	
	bool isEdited;
	
	GameObject bus;
	
	float timePainting = 0;
	float SPAWN_PAINTING_TIME = 2;
	
	public Texture2D CustomizedTexture{
		get{ return customizedTexture; }
	}

	// Use this for initialization
	IEnumerator Start () {
		painting = GetComponent<Painting3D>();
		ResetCanvas();
		mode = PaintingMode.erasing;
		
		// Wait for the initialization
		yield return new WaitForEndOfFrame();
		
		PostInitialization();
	}
	
	void PostInitialization(){
		bus = GameObject.Find("3D_ani_bus");
		// The bus shows the canvas material's texture directly, so strokes appear on it while
		// painting; ResetCanvas hands it each fresh copy the same way.
		bus.transform.Find("3D_bus_outside").renderer.material.SetTexture("_MainTex", renderer.material.mainTexture);
	}

	void OnDrawGizmos(){
		// In the editor, and only when not playing, the shared material previews the original
		// texture.
		if(!Application.isPlaying) {
			renderer.sharedMaterial.mainTexture = origTexture;
		}
	}
	
	void OnTouch( UnityInputDetectorTouch touch ){
		painting.MoveTo( GetMouseWorldPosition() );
		touching = true;
	}
	
	void OnTouchReleaseAnywhere( UnityInputDetectorTouch touch ){
		// Only a release that follows a touch on this canvas counts. The first such release
		// dispatches OnCanvasEdited, once until ResetCanvas.
		if( touching ){
			touching = false;
		}
		else{
			return;
		}
		
		if( !isEdited ){
			isEdited = true;
			DispatchMessage( "OnCanvasEdited", null );
		}
	}
	
	/// <summary>
	/// The editor reads the mouse; on a device this reads the first touch, so it must only be
	/// called while a touch exists.
	/// </summary>
	Vector3 GetInputPosition(){
		if( Application.isEditor ){
			return Input.mousePosition;
		}
		else{
			return Input.touches[0].position;
		}
	}
	
	Vector3 GetMouseWorldPosition(){
		// The z of 1 is the depth from the camera at which the screen point is converted to world
		// space.
		return Camera.mainCamera.ScreenToWorldPoint( Input.mousePosition + new Vector3( 0, 0, 1 ) );
	}
	
	// Update is called once per frame
	void Update () {
		if( touching ){
			switch( mode ){
			case PaintingMode.painting:
				Paint();
				break;
			case PaintingMode.erasing:
				Erase();
				break;
			}
		}
	}
	
	void Paint(){
		Vector3 position = Camera.mainCamera.ScreenToWorldPoint( GetInputPosition() + new Vector3( 0, 0, 1 ) );
		painting.LineTo(position);

		// Holding paint for over SPAWN_PAINTING_TIME (2 s) also marks the canvas as edited. The
		// time adds up across strokes and is reset only by ResetCanvas.
		if( !isEdited ){
			timePainting += Time.deltaTime;
			if( timePainting > SPAWN_PAINTING_TIME ){
				isEdited = true;
				DispatchMessage( "OnCanvasEdited", null );
			}
		}
	}
	
	public void Erase(){
		Vector3 position = Camera.mainCamera.ScreenToWorldPoint( GetInputPosition() + new Vector3( 0, 0, 1 ) );
		painting.RestoreLineTo( position );
	}
	
	public void ChangePainting( Texture2D brush ){
		mode = PaintingMode.painting;
		painting.stamp = brush;
	}
	
	public void ChangetoEraser( Texture2D brush ){
		mode = PaintingMode.erasing;
		painting.stamp = brush;
		painting.LineTo( Vector3.zero );
	}
	
	public void ShowPaintedTextureOn( BusFace bus, Vector3 position ){
		if( origLineup != null ){
			// When origLineup is set, it is stamped over the painting before the result is shown.
			painting.ImageAtTexel( origLineup, Vector3.zero );
		}
		bus.transform.Find("3D_bus_outside").renderer.material.mainTexture = renderer.material.mainTexture;
		bus.transform.position = position;
		bus.Show();
		
		// EndGame saves whatever texture the material holds at this point.
		customizedTexture = renderer.material.mainTexture as Texture2D;
	}
	
	public void ResetCanvas(){
		// Each reset makes a fresh RGBA32 copy without mipmaps, so strokes never write into
		// origTexture, and destroys the copy it replaces. Clearing isEdited and the painting time
		// lets the next edit dispatch OnCanvasEdited again.
		if( customizedTexture != null ){
			Destroy( customizedTexture );
		}
		customizedTexture = new Texture2D( origTexture.width, origTexture.height, TextureFormat.RGBA32, false );
		customizedTexture.SetPixels32( origTexture.GetPixels32() );
		customizedTexture.Apply();
		renderer.sharedMaterial.mainTexture = customizedTexture;
		if( bus != null ){
			PostInitialization();
		}
		isEdited = false;
		timePainting = 0;
	}
}
