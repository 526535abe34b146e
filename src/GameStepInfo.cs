/*
 * Marks one step by its id and holds up to three cameras whose placement GameStepManager copies;
 * when gizmos draw, they are stacked at depths 0, 1 and 2 with only the behind camera clearing to
 * the skybox, and outside play mode enableEditorCameras shows or hides them.
 */
using UnityEngine;

public class GameStepInfo : MonoBehaviour {

	/// <summary>
	/// Steps run in ascending id order.
	/// </summary>
	public int id;
	public Camera camera;
	public Camera frontCamera;
	public Camera behindCamera;
	public bool doTransition = true;
	public bool enableEditorCameras = true;
	// Use this for initialization
	void Start () {
	
	}
	
	void OnDrawGizmos()
	{
		if (behindCamera != null)
		{
			behindCamera.enabled = Application.isPlaying ? behindCamera.enabled : enableEditorCameras;
			behindCamera.depth = 0f;
			behindCamera.clearFlags = CameraClearFlags.Skybox;
		}
		if (camera != null)
		{
			camera.enabled = Application.isPlaying ? camera.enabled : enableEditorCameras;
			camera.depth = 1f;
			camera.clearFlags = CameraClearFlags.Depth;
		}
		if (frontCamera != null)
		{
			frontCamera.enabled = Application.isPlaying ? frontCamera.enabled : enableEditorCameras;
			frontCamera.depth = 2f;
			frontCamera.clearFlags = CameraClearFlags.Depth;
		}
	}
}
