/*
 * Runs the junk-clearing step. Start builds a pool that holds each prefab twice. InitStep places
 * one randomly drawn piece on each placeholder, without replacement, and aims it at the trash bin.
 * When a piece reports OnJunkInTrash, it sinks 0.5 units over 0.5 s before the bin swallows it.
 * Once every placed piece is swallowed, the step advances.
 */
using System.Collections.Generic;
using UnityEngine;

public class JunksManager : StepStateDispatcher
{
    public Junk[] junksPrefab;
    public List<Transform> placeholders;
    private DirtyBus bus;
    private Trashbin trashbin;
    private List<Junk> rdmSelection;
    private Junk[] junks;
    private int junkCount;
	private AudioSource sound;
	// Use this for initialization
	void Start()
	{
        bus = UnityObjectHelper.FindObjectByType<DirtyBus>();
        trashbin = GetComponentInChildren<Trashbin>();
        // Each prefab appears twice, so a junk type shows up at most twice. The placeholders must
        // not outnumber the pool.
        rdmSelection = new List<Junk>(junksPrefab.Length*2);
        for (int i = 0; i < junksPrefab.Length; i++)
        {
            rdmSelection.Add(junksPrefab[i]);
            rdmSelection.Add(junksPrefab[i]);
        }
		sound = GetComponentInChildren<AudioSource>();
	}
	
	// Update is called once per frame
	void Update()
	{
	}

    public override void InitStep()
    {
        bus.StopCurrentAnimation();
        junks = new Junk[placeholders.Count];
        for (int i = 0; i < junks.Length; i++)
        {
            int randomIndex = Mathf2.BetterRandomInt(0,rdmSelection.Count-1);
            junks[i] = Instantiate(rdmSelection[randomIndex]) as Junk;
            junks[i].AddEventListener(gameObject);
            junks[i].transform.position = placeholders[i].position;
            junks[i].SetTarget(trashbin.transform);
            // Removing the drawn entry keeps the draw without replacement.
            rdmSelection.RemoveAt(randomIndex);
			sound.Play(1);
		}
    }

    private void OnJunkInTrash(Junk junk)
    {
        iTweenParams param = new iTweenParams();
        param.time = 0.5f;
        param.position = junk.transform.position + (Vector3.up * -0.5f);
        param.onComplete = "DestroyTrash";
        // The junk is passed along so DestroyTrash knows which piece finished sinking.
        param.onCompleteParams = junk;
        param.onCompleteTarget = gameObject;
        iTween.MoveTo(junk.gameObject, param.ToHash());
    }
	
    private void DestroyTrash(Junk junk)
    {
        trashbin.SwallowJunk(junk);
        junkCount++;
        // Each piece reaches here once, because Junk disables its collider on entering the bin.
        if (junkCount == junks.Length)
        {
            MoveToNextStep();
        }
    }
	
}
