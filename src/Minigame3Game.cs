/*
 * Runs the engine-repair scene. It counts the engine parts under it and listens to each one. Every
 * OnEnginePartPlaced removes the reporting part. When the count reaches zero, it closes the trunk,
 * starts the particle emitter and loads the driving game four seconds later.
 */
using UnityEngine;
using System.Collections.Generic;

public class Minigame3Game : MonoBehaviour
{

    BusTrunk trunk;
    List<EnginePart> engineparts;
    // necessary only to generate the number of engine parts
    private int partsnum;
	
	static bool reload = true;
	
	private ParticleEmitter particleEmitter;
	
	void Awake()
	{
		// reload is static. The first Awake in a run sets physics options, turns off collisions
		// between parts on the EnginePart layer and reloads the scene by name. reload then stays
		// false, so the reloaded instance and any later load skip this block.
		if(reload)
		{
			reload = false;
			
			Physics.minPenetrationForPenalty = 0.01f;
			int layer_enginepart = LayerMask.NameToLayer("EnginePart");
			Physics.IgnoreLayerCollision(layer_enginepart,layer_enginepart,true);
		
			Application.LoadLevel("minigame3brokenengine");
		}
	}
	
	void Start ()
	{
        trunk = GetComponentInChildren<BusTrunk>();
        engineparts = new List<EnginePart>(GetComponentsInChildren<EnginePart>());
        partsnum = engineparts.Count;
        for(int i=0; i<partsnum;i++)
            engineparts[i].AddEventListener(gameObject);
		
		particleEmitter = GameObject.Find("particleEmitter").particleEmitter;
	}
   
    void Update ()
	{
    }
    
    private void OnEnginePartPlaced(EnginePart part)
	{
        // Parts are matched by transform name, so two parts with the same name would make the
        // first one be removed.
        int index = engineparts.FindIndex(delegate(EnginePart ep){ return ep.transform.name==part.transform.name;	});
        // at this time the EnginePart is already set in the right place
        engineparts.RemoveAt(index);
		
        partsnum--;
        // Each part reports once, because its collider is disabled on placement, so the count
        // reaches zero exactly when every part is placed.
        if(partsnum==0) {
				trunk.Close();
				particleEmitter.emit = true;
				Invoke("EndScene", 4);
		}
    }
	
	private void EndScene()
	{
		PandaBusLoader.LoadDrivingGame(false);
	}
}
