using UnityEngine;

public class Spounge : DispatchingMonoBehaviour {
	
	#region ATTRIBUTES

	public Bubbles bubblesPrefab;
	public BoxCollider detector;
	
	private Renderer renderer;
	private AudioSource sound;
	private ParticleSystem particles;

	#endregion
	
	#region MONO
	void Awake()
	{
		renderer = GetComponentInChildren<MeshRenderer>();
		renderer.enabled = false;
		sound = GetComponentInChildren<AudioSource>();
		particles = GetComponentInChildren<ParticleSystem>();
		
		collider.enabled = false;
	}
	
	void Start () 
	{
	}
	
	void Update ()
	{
	}
	
	#endregion

	#region METHODS
	
	/// <summary>
	/// Here what we do is check if the drag comes from the click drag
	/// so we can remove the foam in whatever dir we want
	/// </summary>
	private void OnDrag()
	{
		if (AssertMouseMovement())
		{
			// One extra slot keeps the array non-empty when no particles are alive; each live
			// particle is shrunk to size 0, hiding it while dragging.
			ParticleSystem.Particle[] particles = new ParticleSystem.Particle[particleSystem.particleCount + 1];
			int count = particleSystem.GetParticles(particles);
			for (int i = 0; i < count; i++) {
				particles[i].size = 0;
			}
			particleSystem.SetParticles(particles, count);
			// Sends only when the pointer actually moved this frame, so a sponge held still cleans
			// nothing.
			DispatchMessage("AssertSurfaceTouched", RaycastSpounge());
		}
	}
	
	private bool AssertMouseMovement()
	{
		if (Input.GetAxis("Mouse X") != 0 ||
			Input.GetAxis("Mouse Y") != 0)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// casts a ray from the sponge in the direction of the input
	/// and moves the detector to the point hit
	/// </summary>
	private RaycastHit RaycastSpounge()
	{
		Vector3 direction = Camera.mainCamera.ScreenPointToRay(Input.mousePosition).direction;
		Ray ray = new Ray(transform.position, direction);
		RaycastHit hit;
		// The ray starts at the sponge, not the camera. When nothing is hit, hit.point is left at
		// its default and the detector is moved there.
		Physics.Raycast(ray, out hit, Mathf.Infinity);
		detector.transform.position = hit.point;
		return hit;
	}
	
	public void Spawn()
	{
		renderer.enabled = true;
		collider.enabled = true;
		sound.Play();
		particles.Play();
		iTweenParams iTweenParams = new iTweenParams();
		iTweenParams.position = Vector3.zero;
		iTweenParams.time = 0.2f;
		// ScaleFrom grows the sponge from zero to its set scale over 0.2 s.
		iTween.ScaleFrom(gameObject, iTweenParams.ToHash());
	}
	
	public void Dispose()
	{
		// Dragging is switched off first so the sponge cannot be moved while it shrinks to
		// nothing.
		GetComponent<Drag>().enabled = false;
		sound.Stop();
		iTweenParams iTweenParams = new iTweenParams();
		iTweenParams.position = Vector3.zero;
		iTweenParams.time = 0.5f;
		iTween.ScaleTo(gameObject, iTweenParams.ToHash());
	}
	
	/// <summary>
	/// creates a bubble that is at a certain position
	/// </summary>
	public Bubbles CreateBubbles(Vector3 position)
	{
		Bubbles B = Instantiate(bubblesPrefab) as Bubbles;
		
		B.transform.position = position;
		
		return B;
	}
	
	/// <summary>
	/// returns true if the detector collider doesn`t hit any bubble
	/// </summary>
	public bool AssertNoBubblesAround(Bubbles[] foam)
	{
		// Returns false at the first bubble whose position lies inside the detector's bounds; an
		// empty array returns true.
		for (int i=0; i<foam.Length; i++)
		{
			if (detector.bounds.Contains(foam[i].transform.position))
			{
				return false;
			}
		}
		return true;
	}
	#endregion
}
