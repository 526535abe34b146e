using UnityEngine;

[RequireComponent (typeof (GUIText))]
[ExecuteInEditMode]
public class FPSReadOut : MonoBehaviour
{
	private GUIText text;
	private float updateInterval = 0.5F;
	private float timeleft;
	
	private float accum = 0;
	private int frames = 0;
	
	// Use this for initialization
	void Start () 
	{
		// Only the first instance survives, so carrying it across scenes never stacks duplicates.
		if(FindObjectsOfType(typeof(FPSReadOut)).Length > 1)
		{
			// Destroy waits for the frame's end, so the copy is disabled to skip this frame's Update.
			this.enabled = false;
			Destroy(this.gameObject);		
		    return;
		}
		
		DontDestroyOnLoad(this.gameObject);
		
		text = GetComponent<GUIText>();
		timeleft = updateInterval;
	}

	// Update is called once per frame
	void Update () 
	{
	    this.timeleft -= Time.deltaTime;
	    // Averages per-frame rates over half a second. At timeScale 1, frames of 0.02 and 0.04 s
	    // average to 37.5.
	    this.accum += Time.timeScale/Time.deltaTime;
	    ++this.frames;
		
	    // Interval ended - update GUI text
	    if( this.timeleft <= 0.0 )
	    {
			text.text = "" + (this.accum/this.frames).ToString("f2");
			
	        this.timeleft = this.updateInterval;
	        this.accum = 0.0F;
	        this.frames = 0;
		}
	}
}
