/*
 * Runs the steps in array order. The bus is tweened for 4 s to each step's position, and its
 * arrival calls OnStartStep, which starts the step. Each step's OnNextStep calls EndStep to
 * advance. The last step starts at once, with the bus put back at its starting position. After all
 * steps, it plays applause and confetti and loads the driving game 4 s later.
 */
using UnityEngine;

public class Minigame4Main : MonoBehaviour
{
    public StepStateDispatcher[] steps;
    private DirtyBus bus;
    private Vector3 busInitialPosition;
    private int currentstep;
	private AudioSource applaudSound;
	private ParticleSystem[] confetti;
	// Use this for initialization
	void Awake()
	{
        bus = GetComponentInChildren<DirtyBus>();
		for (int i = 0; i < steps.Length; i++)
		{
			steps[i].OnNextStep += EndStep;
			steps[i].AddEventListener(gameObject);
		}
		applaudSound = transform.Find("SoundApplaud").audio;
		// The confetti belongs to the last step, so steps must not be empty.
		confetti = steps[steps.Length-1].transform.Find("FX/Confetti").GetComponentsInChildren<ParticleSystem>();
	}
	
	void Start ()
	{
	    bus.MoveTo(steps[currentstep].transform.position,4f);
        // Read right after the tween starts, so this is still the bus's starting position.
        busInitialPosition = bus.transform.position;
		Shader.WarmupAllShaders();
	}

	// Update is called once per frame
	void Update ()
	{
	
	}

    private void OnStartStep()
    {
        steps[currentstep].StartStep();
    }

    private void EndStep()
    {
        currentstep++;
        if (currentstep < steps.Length)
        {
            // The last step does not move the bus. It puts the bus back where it started and
            // begins immediately.
            if (currentstep == steps.Length - 1)
            {
                bus.transform.position = busInitialPosition;
                OnStartStep();
            }
            else
            {
                bus.MoveTo(steps[currentstep].transform.position,4f);
            }
        }
        else
        {
			applaudSound.Play();
			for(int i=0; i<confetti.Length; i++)
			{
				confetti[i].Play();
			}
			Invoke("EndScene", 4f);
        }
        
        
        
    }

    private void EndScene()
    {
        PandaBusLoader.LoadDrivingGame(false);
    }
}
