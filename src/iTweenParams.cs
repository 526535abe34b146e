/*
 * Collects iTween options in typed fields and turns them into the Hashtable that iTween calls
 * take. ToHash always adds delay, time, easetype, islocal, amount, position, scale, rotation and
 * looptype, and adds the other options only when they are set.
 */
using UnityEngine;
using System.Collections;

public class iTweenParams
{
	public iTween.EaseType easeType = iTween.EaseType.linear;
	public bool isLocal;
	public float delay;
	public float time = 1;
	public float speed;
	public string onComplete;
	public GameObject onCompleteTarget;
	public object onCompleteParams;
	public string onUpdate;
	public GameObject onUpdateTarget;
	public object onUpdateParams;
	public Vector3 amount;
	public Vector3 position;
	public Vector3 scale;
	public Vector3 rotation;
	public object from;
	public object to;
	public string name;
	public iTween.LoopType loopType;

	public Hashtable ToHash()
	{
		Hashtable args = new Hashtable();
		args.Add ("delay", delay);
		args.Add ("time", time);
		// A speed of 0 leaves the key out, so only time is passed.
		if (speed > 0) {
			args.Add ("speed", speed);
		}
		args.Add ("easetype", easeType);
		// Callback name and target go in together; the target is added even when it is null.
		if (onUpdate != null) {
			args.Add ("onUpdate", onUpdate);
			args.Add ("onUpdateTarget", onUpdateTarget);
		}
		if (onUpdateParams != null) {
			args.Add ("onupdateparams", onUpdateParams);
		}
		if (onComplete != null) {
			args.Add ("onComplete", onComplete);
			args.Add ("onCompleteTarget", onCompleteTarget);
		}
		if (onCompleteParams != null) {
			args.Add ("oncompleteparams", onCompleteParams);
		}
		// from and to are added only as a pair; one alone is dropped.
		if (from != null && to != null) {
			args.Add ("from", from);
			args.Add ("to", to);
		}
		if (name != null) {
			args.Add ("name", name);
		}
		args.Add("islocal", isLocal);
		// These are added with their current values, zero vectors when unset.
		args.Add("amount", amount);
		args.Add("position", position);
		args.Add("scale", scale);
		args.Add("rotation", rotation);
		args.Add("looptype", loopType);
		return args;
	}
}
