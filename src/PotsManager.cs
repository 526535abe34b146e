/*
 * Plays a staggered intro jump over the color pots, starting each one 0.15 s after the previous.
 * Pots stay deactivated until their OnPotJump message arrives. Selecting a pot unselects the
 * previous one.
 */
using UnityEngine;
using System.Collections;

public class PotsManager : MonoBehaviour {
	
	ColorPot[] pots;
	ColorPot currentPotSelected;
	
	float JUMPING_TIME = 0.3f;
	
	void Awake(){
		pots = GetComponentsInChildren<ColorPot>();
	}
	
	// Use this for initialization
	void Start () {
		for(int i = 0; i < pots.Length; ++i ){
			pots[i].Deactivate();
			pots[i].AddEventListener( gameObject );
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void StartAnimation(){
		StartCoroutine("PlayPotsJumping");
	}
	
	IEnumerator PlayPotsJumping(){
		for( int i = 0; i < pots.Length; ++i ){
			// Each jump lasts 0.3 s per pot, so with four pots every jump runs for 1.2 s.
			pots[i].Jump( JUMPING_TIME * pots.Length );
			pots[i].PlaySound();
			yield return new WaitForSeconds( JUMPING_TIME / 2 );
		}
	}
	
	void OnPotSelect( ColorPot pot ){
		if( currentPotSelected != null ){
			currentPotSelected.Unselect();
		}
		
		currentPotSelected = pot;
		currentPotSelected.Select();
		currentPotSelected.PlaySound();
	}
	
	void OnPotJump( ColorPot pot ){
		pot.Activate();
	}
}
