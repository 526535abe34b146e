/*
 * Pages content by swipe. This object's collider is the viewport of one page, and the child
 * "contentcontainer" with its own collider holds all pages and moves along one axis. A
 * first-finger touch that raycasts onto this collider arms WaitingForDrag; Update starts Dragging
 * once the finger has moved far enough near the axis, or cancels, then moves the container, damped
 * or clamped past the ends. Release flicks one page from the touch-time page or snaps to the
 * nearest page with an iTween move, whose completion sets the page and returns to InActive.
 */
using System;
using UnityEngine;

public class PagedSwipeContainer : DispatchingMonoBehaviour
{
	private enum State {
		InActive,
		Dragging,
		RollingOut,
		WaitingForDrag,
	}

	private State state;
	
	private GameObject container;

	/// <summary>
	/// Container position minus the finger's world point at touch; finger point plus this is where
	/// the container should be, which lastWorldMouse tracks.
	/// </summary>
	private Vector3 dragOffset;
	private Vector3 lastWorldMouse;
	private Vector3 screen;

	/// <summary>
	/// Fraction of the page size the finger must travel before a drag is judged: 0.05 on a 10-unit
	/// page is 0.5 units.
	/// </summary>
	public float distanceBeforeDrag = 0.05f;

	public float deceleration = 1.5f;
	
	public bool isVertical = true;
	
	/// <summary>
	/// Share of finger movement the container follows while past an end; 0 or less pins the content
	/// edge to the viewport edge instead.
	/// </summary>
	public float endZoneSpeedPerc = 0.25f;
	
	private Vector3 lastMovement;
	
	/// <summary>
	/// Counted from the touch, not from the start of the drag.
	/// </summary>
	public float maxFlickTime = 0.75f;
	
	private float draggedDistance;
	
	private float dragStartTime;
	
	public AudioSource swipePageSound;
	
	public AudioSource itemSelectSound;

	private int currentPage;
	
	/// <summary>
	/// When empty, set from the first camera whose ray hits this object; GetWorldMouse needs it
	/// set.
	/// </summary>
	[SerializeField]
	private Camera cameraToUse;

	[SerializeField]
	private bool fitHorizontallyToCamera;

	private void Start()
	{		
		container = transform.Find("contentcontainer").gameObject;

		this.FitToCamera();
		this.RollOut();
	}

	public Camera GetCameraToUse()
	{
		return cameraToUse != null ? cameraToUse : Camera.mainCamera;
	}

	/// <summary>
	/// Runs only with the flag set and an orthographic camera assigned. The viewport collider is
	/// made as wide as the camera view and centred on it, then the content is widened to a whole
	/// number of pages.
	/// </summary>
	private void FitToCamera()
	{
		if (!this.fitHorizontallyToCamera)
		{
			return;
		}
		
		if (this.cameraToUse == null)
		{
			return;
		}
		
		if (!this.cameraToUse.isOrthoGraphic)
		{
			Debug.Log("3D cameras are not supported for fitting yet");
			return;
		}
		
		float cameraMinX = this.cameraToUse.ViewportToWorldPoint(Vector3.zero).x;
		float cameraMaxX = this.cameraToUse.ViewportToWorldPoint(Vector3.one).x;
		
		BoxCollider selfCollider = this.collider as BoxCollider;
		selfCollider.center = Vector3Helper.ModifyX(selfCollider.center, (
			((cameraMaxX + cameraMinX) / 2) - this.transform.position.x));

		selfCollider.extents = Vector3Helper.ModifyX(selfCollider.extents, ((cameraMaxX - cameraMinX) / 2));

		BoxCollider containerCollider = this.container.collider as BoxCollider;
		// Width rounds up to full pages: a view of 20 and content of 45 give 3 pages, 60 units;
		// the tiny extra keeps the truncating page count in RollToPage from landing on 2.
		float newContainerWidth = (Mathf.Ceil(containerCollider.size.x / selfCollider.size.x) *
		                           selfCollider.size.x) + 0.00001f;// floating point errors will mess this up

		// Adding min twice keeps the left edge in place: (min + min + width) / 2 is min plus half
		// the new width.
		float containerWorldCenter = (containerCollider.bounds.min.x + containerCollider.bounds.min.x
		                              + newContainerWidth) / 2;

		containerCollider.center = Vector3Helper.ModifyX(containerCollider.center,
		                                                 containerWorldCenter - containerCollider.transform.position.x);

		containerCollider.extents = Vector3Helper.ModifyX(containerCollider.extents, newContainerWidth / 2);
	}
	
	private int SortCamera(Camera a, Camera b)
	{
		// Sorts by descending depth, so cameras drawn on top are tried first.
		if (a.depth > b.depth)
			return -1;
		if (a.depth == b.depth)
			return 0;
		return 1;
	}

	private void OnTouchAnywhere(UnityInputDetectorTouch touch)
	{
		// Only finger 0 drives the swipe.
		if (touch.fingerId > 0)
		{
			return;
		}
		
		var hitSelf = false;
					
		var allCameras = UnityObjectHelper.FindObjectsByTypeAsList<Camera>();
		allCameras.Sort(SortCamera);
		
		bool respectCameraEnabled = true;
		
		// A set camera is the only one tried, even when it is disabled.
		if (this.cameraToUse != null)
		{
			allCameras.Clear();
			allCameras.Add(this.cameraToUse);

			respectCameraEnabled = false;
		}
		
		for (var i = 0; i < allCameras.Count; i++)
		{
			var currentCamera = allCameras[i];

			if (!currentCamera.enabled && respectCameraEnabled)
			{
				continue;
			}
			
			Ray ray;
			
			if (currentCamera.orthographic)
			{
				ray = currentCamera.ScreenPointToRay(touch.position);
			}
			else
			{
				screen = currentCamera.WorldToScreenPoint(transform.position);
				ray = currentCamera.ScreenPointToRay(new Vector3(touch.position.x, touch.position.y, screen.z));
			}
		
			var hits = Physics.RaycastAll(ray);
			foreach (var hit in hits)
			{
				if (hit.transform == this.transform)
				{
					// The hitting camera is kept for all later touches and world-point
					// conversions.
					this.cameraToUse = currentCamera;
					
					hitSelf = true;
					break;
				}
			}
		
			if (hitSelf)
			{
				break;
			}
		}

		if (hitSelf)
		{
			if (this.state != State.InActive)
			{
				// A touch during a roll stops it where it is, snapping back only if the content is
				// past an end.
				this.StopSwiping(false);
			}
			
			// Just inside the viewport's min corner, so page = (this point - content min) / page
			// size; with 10-unit pages and the content min 20 units before the viewport min this
			// is 2.001, page 2.
			Vector3 worldPoint = collider.bounds.min + new Vector3(0.01F,0.01F,0);
			
			currentPage = GetPageForContainerItem(worldPoint, true);
			
			iTween.Stop(container.gameObject);
			
			var worldMouse = this.GetWorldMouse();

			dragOffset = container.transform.position - worldMouse;

			draggedDistance = 0;
			// Equals the container's position, so each later movement is the change in where the
			// container should be.
			lastWorldMouse = worldMouse + dragOffset;

			dragStartTime = Time.realtimeSinceStartup;

			
			Debug.Log("touched " + state);
			state = State.WaitingForDrag;
		}
	}

    void Update()
    {
		switch (state)
		{
			case State.WaitingForDrag:
				var worldMouse = this.GetWorldMouse();
				var movement = (worldMouse + dragOffset) - lastWorldMouse;

				// Path length adds up over frames, while the angle test below uses only this
				// frame's step.
				draggedDistance += movement.magnitude;

				lastWorldMouse = worldMouse + dragOffset;

				var dragThreshold = 0.0f;

				if (this.isVertical)
				{
					dragThreshold = this.distanceBeforeDrag * this.collider.bounds.size.y;
				}
				else
				{
					dragThreshold = this.distanceBeforeDrag * this.collider.bounds.size.x;
				}

				if (draggedDistance >= dragThreshold)
				{
					if (this.isVertical)
					{
						var dragDir = movement;
						var vertDir = new Vector3(0, movement.y, 0);
						dragDir.Normalize();
						vertDir.Normalize();
						var angle = Vector3.Angle(dragDir, vertDir);
					
						// Accepts a step within 20 degrees of the axis: 0.1 across and 0.5 along
						// is about 11 degrees and starts a drag.
						if (angle < 20F)
						{
							state = State.Dragging;
						
							DispatchMessage("SwipeStarted", this);
						}
						else
						{
							StopSwiping(true);

							DispatchMessage("OnSwipeCancel", this);
						}
					}
					else
					{
						var dragDir = movement;
						var horizontalDir = new Vector3(movement.x, 0, 0);
						dragDir.Normalize();
						horizontalDir.Normalize();
						var angle = Vector3.Angle(dragDir, horizontalDir);

						if (angle < 20F)
						{
							state = State.Dragging;

							DispatchMessage("SwipeStarted", this);
						}
						else
						{
							StopSwiping(true);

							DispatchMessage("OnSwipeCancel", this);
						}
					}
				}
				break;
				case State.Dragging:
					worldMouse = this.GetWorldMouse();
					movement = (worldMouse + dragOffset) - lastWorldMouse;
					
					if (this.isVertical)
					{
						container.transform.position += new Vector3(0, movement.y, 0);
					}
					else
					{
						container.transform.position += new Vector3(movement.x, 0, 0);
					}

					// Still frames leave lastMovement alone, so a finger held still before release
					// keeps the direction of its last step for the flick.
					if (movement.magnitude > 0)
					{
						lastMovement = movement;
						draggedDistance += movement.magnitude;
					}

					var correction = 0.0F;
					
					if (this.IsOutOfBounds(out correction))
					{
						// With 0.25, a step of 0.4 applied above is cut by 0.3, leaving 0.1.
						if (endZoneSpeedPerc > 0)
						{
							// The whole movement was applied above, so all but the end-zone share of
							// it is taken back.
							movement *= endZoneSpeedPerc - 1;
							if (this.isVertical)
							{
								container.transform.position += new Vector3(0, movement.y, 0);
							}
							else
							{
								container.transform.position += new Vector3(movement.x, 0, 0);
							}
						}
						else
						{
							// Without damping, the correction puts the content edge exactly on the
							// viewport edge.
							if (this.isVertical)
							{
								container.transform.position += new Vector3(0, correction, 0);
							}
							else
							{
								container.transform.position += new Vector3(correction, 0, 0);
							}
						}
					}
					
					// Taken from the finger, not the container, so the movement taken back does
					// not carry into the next step.
					lastWorldMouse = worldMouse + dragOffset;
					break;
				case State.InActive:
					break;
				case State.RollingOut:
					break;
		}
    }
	
	
	private void OnTouchReleaseAnywhere(UnityInputDetectorTouch touch)
	{
		if (touch.fingerId > 0)
		{
			return;
		}
		
		switch (this.state)
		{
			case State.Dragging:
				var draggingTime = Time.realtimeSinceStartup - this.dragStartTime;
				// A fast release moves one page from the touch-time page; RollToPage clamps the
				// result into range.
				if (allowFlick && draggingTime <= maxFlickTime)
				{
					var pager = 0;
					if (this.isVertical)
					{
						pager = this.lastMovement.y > 0 ? this.currentPage + 1 : this.currentPage - 1;
					}
					else
					{
						Debug.Log("flick " + this.currentPage + " " + this.lastMovement.x);
						pager = this.lastMovement.x > 0 ? this.currentPage - 1 : this.currentPage + 1;
					}

					if (this.swipePageSound != null)
					{
						this.swipePageSound.Play();
					}
					this.RollToPage(pager, false);
				}
				else
				{
					if (this.swipePageSound != null)
					{
						this.swipePageSound.Play();
					}
					
					// A slow release snaps to whichever page the viewport is nearest.
					RollOut();
				}
			
				DispatchMessage("SwipeEnded", this);
				break;
			case State.InActive:
				break;
			case State.RollingOut:
				break;
			case State.WaitingForDrag:
				// A release before any drag began snaps back and reports a cancel.
				RollOut();
				DispatchMessage("OnSwipeCancel", this);
				break;
		}
	}

	private bool allowFlick = true;
	
	private void RollOut()
	{
		Vector3 worldPoint = collider.bounds.min + new Vector3(0.01F,0.01F,0);
		currentPage = GetPageForContainerItem(worldPoint, true);

		RollToPage(currentPage, false);
	}
	
	/// <summary>
	/// Pages are the whole viewport sizes that fit in the content. With page 10 and content 30
	/// there are 3 pages, and target 5 clamps to 2; with the content min 12 below the viewport min,
	/// deltaPosition is -12 and needle is -20 + 12 = -8, so the content ends 20 below, showing page
	/// 2.
	/// </summary>
	public void RollToPage(int targetPage, bool immediate)
	{
		var containerBoundsCollider = collider;
		var containerItemBoundsCollider = container.collider;
		
		Bounds containerBounds = containerBoundsCollider.bounds;
		
		Bounds containerItemBounds = containerItemBoundsCollider.bounds;
		
		float deltaPosition;
		float itemSize;
		
		int totalCount;
		
		if (this.isVertical)
		{
			deltaPosition = containerItemBounds.min.y - containerBounds.min.y;

			itemSize = containerBounds.size.y;
			totalCount = (int)(containerItemBounds.size.y / itemSize);
		}
		else
		{
			deltaPosition = containerItemBounds.min.x - containerBounds.min.x;

			itemSize = containerBounds.size.x;
			totalCount = (int)(containerItemBounds.size.x / itemSize);
		}
		
		targetPage = Mathf.Max(0, targetPage);
		targetPage = Mathf.Min(totalCount - 1, targetPage);
		
		float accmulatedPosition = -(targetPage * itemSize);
		var needle = accmulatedPosition - deltaPosition;
		
		var needleVector = this.isVertical ? new Vector3(0, needle, 0) : new Vector3(needle, 0, 0);
		
		var tweenParams = new iTweenParams();
		tweenParams.time = 0.5f;
		tweenParams.easeType = iTween.EaseType.easeOutCubic;
		tweenParams.position = container.transform.position + needleVector;
		// Converted to this object's local space because the tween runs with isLocal.
		tweenParams.position = transform.InverseTransformPoint(tweenParams.position);
		tweenParams.isLocal = true;
		tweenParams.onComplete = "OnRollOutComplete";
		tweenParams.onCompleteTarget = this.gameObject;

		if (!immediate)
		{
			iTween.MoveTo(container.gameObject, tweenParams.ToHash());

			state = State.RollingOut;
		}
		else
		{
			// An immediate move skips the tween and calls its completion handler directly.
			container.transform.localPosition = tweenParams.position;

			OnRollOutComplete();
		}
	}
	
	void OnRollOutComplete()
	{
		Vector3 worldPoint = collider.bounds.min + new Vector3(0.01F,0.01F,0);

		// Truncating is exact here: after a snap the content min lies whole pages away, and the
		// 0.01 offset keeps the value just above the page number.
		this.currentPage = GetPageForContainerItem(worldPoint, false);
		
		state = State.InActive;
	}

	public bool IsSwiping()
	{
		return state == State.Dragging;	
	}

	private void StopSwiping(bool doRollOut)
	{
		// True always snaps; false snaps only when an end is past, and otherwise leaves the
		// content where it is and just becomes inactive.
		if (doRollOut)
		{
			RollOut();
		}
		else
		{
			if (IsOutOfBounds())
			{
				RollOut();
			}
			else
			{
				OnRollOutComplete();
			}
		}
	}
	
	private Vector3 GetWorldMouse()
	{
		Vector3 worldMouse = new Vector3();
		// On devices this reads the first touch, so it is called only while a touch exists.
		Vector3 mousePos = Application.isEditor ? Input.mousePosition : (Vector3)Input.touches[0].position;

		if (this.cameraToUse.isOrthoGraphic)
		{
			worldMouse = this.cameraToUse.ScreenToWorldPoint(mousePos);
			
		}
		else
		{
			screen = this.cameraToUse.WorldToScreenPoint(transform.position);
			worldMouse = this.cameraToUse.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, screen.z));
    	}
		// Taking the container's z makes dragOffset zero in z, so drags never move the container
		// in depth.
		worldMouse.z = container.transform.position.z;
		return worldMouse;
	} 
	
	public int GetPageForContainerItem(Vector3 worldPosition, bool round)
	{
		float itemSize;
		
		var containerItemBoundsCollider = container.collider;
		Bounds containerItemBounds = containerItemBoundsCollider.bounds;
		
		float delta;
		
		if (this.isVertical)
		{
			itemSize = this.collider.bounds.size.y;
		
			delta = worldPosition.y - containerItemBounds.min.y;
		}
		else
		{
			itemSize = this.collider.bounds.size.x;
			
			delta = worldPosition.x - containerItemBounds.min.x;
		}
		
		
		
		float accmulatedPosition = delta / itemSize;
		
		// Truncation goes toward zero, so a small negative delta reads as page 0.
		int retPage = round ? Mathf.RoundToInt(accmulatedPosition) : (int) accmulatedPosition;
		
		return retPage;
	}
	
		
	private bool IsOutOfBounds()
	{
		var correction = 0.0F;
		return IsOutOfBounds(out correction);
	}
	
	/// <summary>
	/// Out of bounds when the content's start edge or end edge lies inside the viewport; correction
	/// is the signed shift back, so a content min 2 above the viewport min gives -2. The start edge
	/// is checked first.
	/// </summary>
	private bool IsOutOfBounds(out float correction)
	{
		var containerBoundsCollider = collider;
		var containerItemBoundsCollider = container.collider;
		
		Bounds containerBounds = containerBoundsCollider.bounds;
		Bounds containerItemBounds = containerItemBoundsCollider.bounds;
		
		var outOfBounds = false;
		
		if (this.isVertical)
		{
			if (containerItemBounds.min.y > containerBounds.min.y)
			{
				outOfBounds = true;
				correction = (containerBounds.min.y - containerItemBounds.min.y);
			}
			else
			if (containerItemBounds.max.y < containerBounds.max.y)
			{
				outOfBounds = true;
				correction = (containerBounds.max.y - containerItemBounds.max.y);
			}
			else
			{
				correction = 0;
			}
		}
		else
		{
			if (containerItemBounds.min.x > containerBounds.min.x)
			{
				outOfBounds = true;
				correction = (containerBounds.min.x - containerItemBounds.min.x);
			}
			else
			if (containerItemBounds.max.x < containerBounds.max.x)
			{
				outOfBounds = true;
				correction = (containerBounds.max.x - containerItemBounds.max.x);
			}
			else
			{
				correction = 0;
			}
		}

		return outOfBounds;
	}

	/// <summary>
	/// The last page computed: at touch, at the start of a snap, or at the end of a roll.
	/// </summary>
	public int GetCurrentPage()
	{
		return this.currentPage;
	}
}
