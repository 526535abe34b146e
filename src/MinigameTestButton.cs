/*
 * Shows its minigame's name on its text mesh and loads that minigame when touched.
 */
using UnityEngine;

public class MinigameTestButton : MonoBehaviour {

    public MinigameType minigame;
	void Start () {

       tk2dTextMesh  text = GetComponent<tk2dTextMesh>();
       text.text = minigame.ToString();
       text.Commit();
	}

    void OnTouch(UnityInputDetectorTouch touch)
    {
        PandaBusLoader.LoadMinigame(minigame);

    }
	
	void Update () {
	
	}
}
