using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Records the touch messages (and a junk's OnJunkInTrash, a game step's PrepareStep and StartStep,
/// a loader's OnLoadSequenceComplete and the logo's OnLogoAnimationComplete) its object receives.
/// </summary>
public class Recorder : MonoBehaviour
{
	public List<string> messages = new List<string>();
	public List<UnityInputDetectorTouch> touches = new List<UnityInputDetectorTouch>();

	void Note(string message, UnityInputDetectorTouch touch)
	{
		messages.Add(message);
		touches.Add(touch);
	}

	void OnTouch(UnityInputDetectorTouch t) { Note("OnTouch", t); }
	void OnTouchRelease(UnityInputDetectorTouch t) { Note("OnTouchRelease", t); }
	void OnTouchAndRelease(UnityInputDetectorTouch t) { Note("OnTouchAndRelease", t); }
	void OnTouchAnywhere(UnityInputDetectorTouch t) { Note("OnTouchAnywhere", t); }
	void OnTouchReleaseAnywhere(UnityInputDetectorTouch t) { Note("OnTouchReleaseAnywhere", t); }
	void OnJunkInTrash(Junk j) { Note("OnJunkInTrash", null); }
	void PrepareStep() { Note("PrepareStep", null); }
	void StartStep() { Note("StartStep", null); }
	void OnLoadSequenceComplete() { Note("OnLoadSequenceComplete", null); }
	void OnLogoAnimationComplete() { Note("OnLogoAnimationComplete", null); }
}
