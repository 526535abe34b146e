/*
 * Pairs a stop situation type with a sign texture offset.
 */
using UnityEngine;

[System.Serializable]
public class SituationSignUV {

	[SerializeField]
	public StopSituation.SituationType type;

	[SerializeField]
	public float x;

	[SerializeField]
	public float y;

}
