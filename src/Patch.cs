/*
 * Keeps an endless road by placing pooled patches end to end around the bus. Static lists shared
 * by every patch track the pool of unplaced patches, the waiting patches attached at the current
 * patch's exits, and all instances, while currentPatch and previousPatch follow the bus. When the
 * bus enters a patch through an entry, that patch becomes current, the patch two steps back and
 * the unentered waiting patches return to the pool, and random pool patches are attached at each
 * of its other exits. PlaceFirst builds the first layout or restores one written by Save, and
 * needs every patch's Start to have run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Patch : MonoBehaviour {

	/// <summary>
	/// Called when a Patch is activated or deactivated.
	/// </summary>
	public delegate void OnActiveChange (Patch patch, bool active);

	/// <summary>
	/// Called when bus enters a patch's entry.
	/// </summary>
	public delegate void OnBusEnter(Patch patch, EntryMarker marker);

	/// <summary>
	/// Called when the bus leaves the patch.
	/// </summary>
	public delegate void OnBusExit(Patch patch);

	/// <summary>
	/// Occurs when bus enters this patch.
	/// </summary>
	public event OnBusEnter onBusEnter;

	/// <summary>
	/// Occurs when the bus leaves this patch.
	/// </summary>
	public event OnBusExit onBusExit;

	/// <summary>
	/// Occurs when bus enters any patch.
	/// </summary>
	public static event OnBusEnter onBusEnterAny;


	/// <summary>
	/// Occurs when activated or deactivated.
	/// </summary>
	public event OnActiveChange onActiveChange;
	/// <summary>
	/// Raised on activation only; DeActivate raises just the instance event.
	/// </summary>
	public static event OnActiveChange onAnyActiveChange;

	private List<Building> buildings;
	private Placeholder[] placeHolders;
	private EntryMarker[] entries;
	private bool active = false;
	private int chosenEntry = -1;
	private Transform ownTransform;
	/// <summary>
	/// Patches not placed in the world: AttachAndActivate removes a patch, DeActivate adds it back.
	/// </summary>
	private static List<Patch> availablePatches;
	private static List<Patch> instances;
	private static Patch currentPatch;
	private static Patch previousPatch;
	private Vector3 attachPosition;
	private Vector3 attachForward;
	/// <summary>
	/// Patches attached at the current patch's exits that the bus has not entered yet.
	/// </summary>
	private static List<Patch> waitingPatches;

	void Awake () {

		// Only the first Awake, or the first one after OnDestroy has nulled the statics, creates
		// the lists, so all patches in a scene share them.
		if (availablePatches == null) {
			waitingPatches = new List<Patch>();
			availablePatches = new List<Patch>();
			instances = new List<Patch>();
		}

		instances.Add(this);
		availablePatches.Add(this);

	}

	public List<EntryMarker> GetAllEntries () {
		return new List<EntryMarker>(entries);

	}

	void Start () {
		buildings = new List<Building>();
		ownTransform = transform;
		placeHolders = GetComponentsInChildren<Placeholder>();
		// The saved entry index refers to this array, so restoring relies on the same child order.
		entries = GetComponentsInChildren<EntryMarker>();

		Debug.Log("Patch " + this.name + " getting entries");
		foreach (EntryMarker e in entries) {
			Debug.Log("Adding " + e);
			e.onBusEnter += OnBusEnterEntry;
			e.onBusExit += OnBusExitEntry;
		}

		// Parks the patch far above the world, the same spot DeActivate uses for unplaced patches.
		transform.position = new Vector3(0, 5000, 0);
	}

	public static List<Patch> GetWaitingPatches () {
		return new List<Patch>(waitingPatches);
	}

	/// <summary>
	/// Both events fire before ReArrangePatches, so handlers still see the old currentPatch.
	/// </summary>
	void OnBusEnterEntry(EntryMarker entry) {

		if (onBusEnter != null)
			onBusEnter(this, entry);

		if (onBusEnterAny != null)
			onBusEnterAny(this, entry);

		Debug.Log("bus entered patch " + this);

		ReArrangePatches(entry); 

	}

	void OnBusExitEntry(EntryMarker entry) {
		if (onBusExit != null)
			onBusExit(this);
	}

	/// <summary>
	/// Returns the chosen bus stop only on a fresh start without forcePatch; restoring or forcing a
	/// patch returns null.
	/// </summary>
	public static BusStop PlaceFirst (Vector3 worldPosition, Vector3 forward, Patch forcePatch = null, int forceEntry = -1) {

		Hashtable data = SaveGame.Load("patchglobal");
		BusStop busStop = null;

		if (data == null) {

			// find start patch
			BusStop[] BusStops = UnityObjectHelper.FindObjectsByType<BusStop>();
			// Random.Range with ints excludes the upper bound, giving 0 to Length-1; in the editor
			// the last stop marked preferForTesting overrides it.
			int index = UnityEngine.Random.Range(0, BusStops.Length);
			if (Application.isEditor) {
				for (int i = 0; i < BusStops.Length; i++)
					if (BusStops[i].preferForTesting)
						index = i;
			}

			busStop = BusStops[index];
			Patch startPatch = busStop.GetPatch();

			// forced start patch, skip busstop
			if (forcePatch != null) {
				startPatch = forcePatch;
				busStop = null;
			}

			EntryMarker createdStartEntry = startPatch.AttachAndActivate(worldPosition, forward, forceEntry, null);

			availablePatches.Remove(startPatch);

			// respawn current patch exits
			startPatch.ReArrangePatches(createdStartEntry);

			// create one new waiting patch
			index = Mathf2.BetterRandomInt(0, availablePatches.Count - 1);
			Patch nextPatch = availablePatches[index];
			nextPatch.AttachAndActivate(createdStartEntry.GetTransform().position, createdStartEntry.GetTransform().forward);
			waitingPatches.Add(nextPatch);

		}
		else {

			// restore
			string currPatchName = (string)data["currentpatch"];
			string prevPatchName = (string)data["previouspatch"];

			GameObject currPatchObj = GameObject.Find(currPatchName);
		
			currentPatch = currPatchObj.GetComponent<Patch>();
			previousPatch = prevPatchName != null ? GameObject.Find(prevPatchName).GetComponent<Patch>() : null;

			waitingPatches = new List<Patch>();

			for (int i = 0; i < int.MaxValue; i++) {

				if (data.ContainsKey("activepatch" + i)) {

					string name = (string)data["activepatch" + i];
					Vector3 savedPosition = (Vector3)data["activepatch" + i + "position"];
					Vector3 savedForward = (Vector3)data["activepatch" + i + "forward"];
					int entry = (int)data["activepatch" + i + "entry"];

					Debug.Log("restoring patch " + name);

					// get buildings
					List<Building> buildings = new List<Building>();

					for (int j = 0; j < int.MaxValue; j++) {

						if (data.ContainsKey("activepatch" + i + "b" + j)) {

							int[] b = (int[])data["activepatch" + i + "b" + j];
							// Array layout is typeId, poolGroup, size, as written by Save.
							Building building = BuildingPool.GetBuilding(b[0], b[1], (Building.BuildingSize)b[2]);

							buildings.Add(building);
						}
						else
							break;
					}
					Debug.Log("locating patch " + name);

					Patch patch = GameObject.Find(name).GetComponent<Patch>();

					// AttachAndActivate picks forced buildings by placeholder index, so a saved
					// patch that had an empty placeholder cannot be restored.
					if (buildings.Count != patch.placeHolders.Length)
						throw new System.Exception("Amount of buildings does not match amount of placeholders");

					patch.AttachAndActivate(savedPosition, savedForward, entry, buildings);

					if (patch != currentPatch) {
						waitingPatches.Add(patch);
					}

					Debug.Log("restoring patch " + name);
				}
				else {
					break;
				}

			}


			// The previous patch stays placed but is not waiting; the next ReArrangePatches
			// deactivates it through previousPatch.
			waitingPatches.Remove (previousPatch);
			waitingPatches.Remove (currentPatch);

			Debug.Log("Restore complete:");
			Debug.Log ("currentPatch: " + currentPatch);
			Debug.Log ("previousPatch: " + previousPatch);

			foreach (Patch p in waitingPatches)
				Debug.Log ("waiting: " + p);

			foreach (Patch p in availablePatches)
				Debug.Log ("available: " + p);

		}

		return busStop;

	}

	public int GetChosenEntry () {
		return chosenEntry;
	}

	public static Patch GetCurrentPatch () {
		return currentPatch;
	}

	/// <summary>
	/// Order matters: the old previous patch and the unentered waiting patches go back to the pool
	/// before new ones are drawn, so they can be reused straight away, while the old current
	/// becomes previous and stays placed behind the bus. Example: entering a three-entry patch
	/// through one entry attaches two new waiting patches.
	/// </summary>
	void ReArrangePatches (EntryMarker enteredEntry) {

		if (!active)
			Debug.LogError("Bus entered but am not active!");

		// clean up prev patch
		if (previousPatch != null) {
			Debug.Log("Cleaning up previous patch " + previousPatch);
			if (previousPatch == this)
				Debug.LogError("Trying to clean ourselves!");
			previousPatch.DeActivate();
		}

		// clean up others patches still on road
		foreach (Patch p in waitingPatches) {

			// The patch being entered was itself waiting, so it must not be deactivated.
			if (p == this)
				continue;

			p.DeActivate();
		}

		previousPatch = currentPatch;
		Debug.Log("Set previousPatch: " + previousPatch);

		currentPatch = this;
		Debug.Log("Set currentPatch: " + currentPatch);

		waitingPatches.Clear();

		foreach (EntryMarker entry in entries) {

			if (entry == enteredEntry)
				continue;

			Transform nextTarget = entry.GetTransform();
			Patch nextPatch = GetAvailablePatch();
			if (nextPatch == this)
				Debug.LogError("Trying to reattach ourselves!");
			nextPatch.AttachAndActivate(nextTarget.position, nextTarget.forward);
			waitingPatches.Add(nextPatch);

		}
	}

	/// <summary>
	/// Picks without removing; AttachAndActivate does the removal, so two calls without an attach
	/// in between can return the same patch.
	/// </summary>
	static Patch GetAvailablePatch () {

		int index = Mathf2.BetterRandomInt(0, availablePatches.Count - 1);
		Debug.Log("GetAvailablePatch: " + availablePatches.Count);

		foreach (Patch p in availablePatches)
			Debug.Log("available: " + p.name);

		return availablePatches[index];
	}

	EntryMarker AttachAndActivate (Vector3 worldPosition, Vector3 forward, int forceEntry = -1, List<Building> forceBuildings = null) {

		if (!availablePatches.Contains(this))
			Debug.LogError("AttachAndActivate while not available");

		active = true;

		// Flattening keeps the rotation below purely around the y axis.
		forward.y = 0;
		forward.Normalize();

		int index = forceEntry >= 0 ? forceEntry : Mathf2.BetterRandomInt(0, entries.Length - 1);

		chosenEntry = index;

		attachPosition = worldPosition;
		attachForward = forward;

		// pick a random entry marker on this prefab
		EntryMarker entry = entries[index];

		// reset speed bumps
		Debug.Log ("RESETTING " + this.name);
		// Only the chosen entry gets its speed bump, and every entry is reset.
		for (int i = 0; i < entries.Length; i++) {
			entries[i].ToggleSpeedBump(i == index);
			entries[i].Reset ();
		}

		// match rotation from external forward to internal backward
		Transform entryTransform = entry.transform;
		// Vector3.Angle is unsigned, so the cross product's y sign sets the direction. Example:
		// forward (0,0,1) and entry backward (1,0,0) give 90 and cross y = 1, so the patch turns
		// -90, bringing its entry backward onto forward.
		float angle = Vector3.Angle(forward, -entryTransform.forward);
		Debug.Log("Patch: AttachAndActivate " + angle + " " + this.name);

		Vector3 crossVec = Vector3.Cross(forward, -entryTransform.forward);
		if (crossVec.y > 0)
			angle = -angle;
		// Rotate adds to the current rotation; this still lines up because the angle is measured
		// from the entry's world-space forward.
		ownTransform.Rotate(0, angle, 0);

		// match position from external startposition to internal startposition
		Vector3 distance = worldPosition - entryTransform.position;
		// Translation comes after rotation so it uses the entry's rotated world position.
		ownTransform.Translate(distance, Space.World);

		// spawn and attach random buildings
		List<GameObject> buildingMaterials = new List<GameObject> ();
		Building building;
		foreach (Placeholder placeHolder in placeHolders) {

			// get random building if forcebuildings is not met	
			if (forceBuildings != null) {
				building = forceBuildings[System.Array.IndexOf(placeHolders, placeHolder)];
			}
			else {
				building = BuildingPool.GetAvailableBuilding(placeHolder.GetSize());
			}

			// A null building leaves the placeholder empty and out of the buildings list.
			if (building == null) {
				continue;
			}

			buildings.Add(building);
			buildingMaterials.Add (building.GetComponentInChildren<Renderer> ().gameObject);

			building.AttachTo(placeHolder);

		}

		// notice everyone
		if (onActiveChange != null)
			onActiveChange(this, true);

		if (onAnyActiveChange != null)
			onAnyActiveChange(this, true);

		availablePatches.Remove(this);

		return entry;

	}

	public bool IsActivated () {
		return active;
	}

	/// <summary>
	/// Leaves waitingPatches and the rotation as they are; the next AttachAndActivate rotates from
	/// wherever the patch was left.
	/// </summary>
	public void DeActivate () {
		Debug.Log("Patch: DeActivate ");
		ownTransform.position = new Vector3(0, 5000, 0);
		active = false;
		buildings.ForEach(b => b.Detach());
		buildings.Clear();
		availablePatches.Add(this);

		if (onActiveChange != null)
			onActiveChange(this, false);

	}

	/// <summary>
	/// Needs currentPatch set. Only active patches get numbers, counted without gaps, which the
	/// restore loop in PlaceFirst depends on.
	/// </summary>
	public static void Save () {

		Hashtable data = new Hashtable();

		data["currentpatch"] = currentPatch.name;
		data["previouspatch"] = previousPatch != null ? previousPatch.name : null;

		int count = 0;
		int countb = 0;
		foreach (Patch p in instances) {

			if (p.active) {

				data["activepatch" + count] = p.name;
				data["activepatch" + count + "entry"] = p.chosenEntry;
				data["activepatch" + count + "position"] = p.attachPosition;
				data["activepatch" + count + "forward"] = p.attachForward;

				countb = 0;
				foreach (Building b in p.buildings) {
					int[] bd = new int[3] { b.typeId, b.poolGroup, (int)b.GetSize() };
					data["activepatch" + count + "b" + countb] = bd;
					countb++;
				}

				count++;
			}
		}

		foreach (DictionaryEntry d in data) {
			Debug.Log("saved " + d.Key + " = " + d.Value);
		}

		SaveGame.Save("patchglobal", data);
	}

	/// <summary>
	/// Destroying any one patch clears the shared statics for all of them, so the next Awake starts
	/// a fresh set of lists.
	/// </summary>
	void OnDestroy () {
		onAnyActiveChange = null;
		onBusEnterAny = null;
		availablePatches = null;
		instances = null;
		currentPatch = null;
		previousPatch = null;
	}

}
