using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Generic wrappers over Unity's object search, plus a lookup limited to a transform's immediate
/// children.
/// </summary>
public class UnityObjectHelper
{
    public static T FindObjectByType<T>() where T : UnityEngine.Object
	{
        return UnityEngine.Object.FindObjectOfType(typeof(T)) as T;
	}

    public static T[] FindObjectsByType<T>() where T : UnityEngine.Object
	{
        return UnityEngine.Object.FindObjectsOfType(typeof(T)) as T[];
	}

    public static List<T> FindObjectsByTypeAsList<T>() where T : UnityEngine.Object
    {
        return new List<T>(UnityObjectHelper.FindObjectsByType<T>());
    }

    public static List<T> GetComponentsInDirectChildren<T>(Transform t) where T : Component
    {
        List<T> list = new List<T>();

        T comp;
        // Only direct children are checked, one GetComponent each; children without T are skipped
        // and a childless transform gives an empty list.
        for(int i=0; i<t.childCount; i++)
        {
            comp = t.GetChild(i).GetComponent<T>();
            if(comp != null)
                list.Add(comp);
        }

        return list;
    }
}
