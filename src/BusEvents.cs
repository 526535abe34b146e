/*
 * Builds up a dirt value from 0 to 1 over timeToGetDirty seconds and feeds it to the outside
 * material each frame. The value is saved on destroy under a fixed key that Start reads back.
 */
using UnityEngine;
using System.Collections;

public class BusEvents : MonoBehaviour
{
bool isDirty = false;

[SerializeField] Car car;

Bus bus;
[SerializeField] Material busOutsideMaterial;
float dirtPercentage = 0;
[SerializeField] float timeToGetDirty = 120;
[SerializeField] bool disableForTesting = false;
void Start()
{
	bus = Bus.GetInstance();
	
	Hashtable saveData = SaveGame.Load("busevents");
	if(saveData != null)
	{
		dirtPercentage = (float)saveData["dirtpercentage"];
	}
}
public bool IsDirty()
{
	return isDirty;
}
void Update()
{
	if(disableForTesting)
		return;
	// With 120 seconds, each second adds about 0.0083, so the bus goes from clean to fully dirty
	// in two minutes.
	dirtPercentage += Time.deltaTime / timeToGetDirty;
	dirtPercentage = Mathf.Clamp(dirtPercentage, 0, 1);
	busOutsideMaterial.SetFloat("_PercTexB", dirtPercentage);
}
public static void CleanBus()
{
	Save(0);
}

static void Save(float _dirtPercentage)
{
	Hashtable saveData = new Hashtable();
	saveData["dirtpercentage"] = _dirtPercentage;
	SaveGame.Save("busevents", saveData);
}
void OnDestroy()
{
	Save(dirtPercentage);
}
}
