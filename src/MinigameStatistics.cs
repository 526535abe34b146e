using UnityEngine;

public class MinigameStatistics  {
	
		//Singleton Design Pattern
	private static MinigameStatistics instance = null;
	
	/// <summary>
	/// Created on first call; every caller shares this one instance with its scene and flag.
	/// </summary>
	public static MinigameStatistics GetInstance(){
		if(instance == null){
			instance = new MinigameStatistics();
		}
			return instance;
		}

	
	void Start () {	

			
	}
	
	void Update () {
	}
	
	
	public void OnBackButtonPressed(){
	
			OnMinigameCancelled();
				// Set after the cancel is reported, and it stays true until the next start clears
				// it.
				isGameCancelled = true;
			
	}
	
	
	public void TryBeginStatistics(string currentLoadingScene){
		
		currentScene = currentLoadingScene;
		
		OnMinigameStarted(currentLoadingScene);
		

		
	}
	
	//Method which compares the string with "minigame", because we wanted a generic way to check 
	// whether it's a minigame or not.
	public bool IsMinigame(string scene){
	
	bool isCurrentSceneMinigame = false;
	
	// Matching ignores case, so "MiniGameRace" counts; a null scene throws here.
	if(scene.ToLower().Contains("minigame")){
				isCurrentSceneMinigame = true;
			}
	
	return isCurrentSceneMinigame;
	}
	
	
	private void OnMinigameStarted(string loadingScene){
		Debug.Log("******************"+loadingScene +" record started");
		
		
		currentScene = loadingScene;
		
		
		MiniGameInfoManager.GetInstance().OnGameStart(loadingScene);
		
		// Cleared on every start so IsGameCancelled describes only the latest session.
		isGameCancelled = false;
		
		
	}
	
	private void OnMinigameCancelled(){
	
		Debug.Log("******************"+currentScene +" record cancelled");
	
	
			MiniGameInfoManager.GetInstance().OnGameCancelled();
	

	}

	
	//Update record here
	public void OnMinigameCompleted(){

		Debug.Log("******************"+currentScene +" record finished");
				MiniGameInfoManager.GetInstance().OnGameFinished();
		
	}

	
	//Whether Game Play is cancelled
	public bool IsGameCancelled(){
		
	return isGameCancelled;
	
	}
	
	//Whether the mini game is started
	private	bool isMinigameStarted = false;
	
	//Cancel the game
	private	bool isGameCancelled = false;
	
	//Current Scene Information
	private string currentScene;
	
	
	
	
	
}
