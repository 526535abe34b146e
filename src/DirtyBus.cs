/*
 * Wraps the bus. On wake it applies any saved texture. It forwards mood changes to BusFace and
 * tweens the bus between steps, calling Minigame4Main's OnStartStep on arrival. It passes the
 * cleaning progress to the shader and plays the shine particles with a sound for a set time.
 */
using UnityEngine;

public class DirtyBus : MonoBehaviour
{
	private Minigame4Main game;
    private BusFace face;
    private Material material;
    private bool isIdle;
    private AudioSource moveSound;
    private AudioSource cleanSound;
    private ParticleSystem[] shinnyParticles;
	// Use this for initialization
	void Awake()
	{
        game = UnityObjectHelper.FindObjectByType<Minigame4Main>();
		face = GetComponentInChildren<BusFace>();
		material = transform.Find("3D_ani_bus/3D_bus_outside").renderer.material;
		var tex = SaveGame.GetBusTexture();
		// The material keeps its own texture unless a saved bus texture exists.
		if(tex!=null)
			material.SetTexture("_MainTex",tex);
        moveSound = transform.Find("SoundContainer").audio;
        cleanSound = transform.Find("SoundClean").audio;
		shinnyParticles = transform.Find("Shinny").GetComponentsInChildren<ParticleSystem>();
	}

	
	void Start ()
	{
	
	}

	// Update is called once per frame
	void Update ()
	{
	
	}

    public void MoveTo(Vector3 position, float duration)
    {
        moveSound.Play();
        iTweenParams param = new iTweenParams();
        param.easeType = iTween.EaseType.easeInOutCubic;
        param.position = position;
        param.time = duration;
        param.onCompleteTarget = game.gameObject;
        // Arrival at the step position is what starts the step, via Minigame4Main.OnStartStep.
        param.onComplete = "OnStartStep";
        iTween.MoveTo(gameObject, param.ToHash());
		
    }
	
	public void SetCleaningCompletion(float percent)
	{
		// BubbleManager sends 1 at the start of wiping, down to 0 when every patch is gone.
		material.SetFloat("_PercTexB", percent);
	}

	public void TurnIdle()
	{
		face.StartAnimation(BusState.idle);
    }
	public void TurnHappy()
	{
		face.StartAnimation(BusState.happy);
	}
	public void TurnItch()
	{
		face.StartAnimation(BusState.itch);
    }
    public void TurnSad()
    {
        face.StartAnimation(BusState.sad);
    }
	public void TurnThirsty()
	{
		face.StartAnimation(BusState.thirsty);
    }

    public BusState GetState()
    {
        // State comes from the face, so it reflects the last StartAnimation call.
        return face.State;
    }

    public void StopCurrentAnimation()
    {
        face.StopAnimation();
    }
	
	public void ShineForSeconds(float seconds)
	{
		// The sound starts at once. The particles stop when the coroutine ends after the given
		// seconds.
		StartCoroutine(Shine(seconds));
		cleanSound.Play();
	}
	
	System.Collections.IEnumerator Shine(float seconds)
	{
		for(int i=0; i<shinnyParticles.Length; i++)
		{
			shinnyParticles[i].Play();
		}
		yield return new WaitForSeconds(seconds);
		for(int i=0; i<shinnyParticles.Length; i++)
		{
			shinnyParticles[i].Stop();
		}
	}
}
