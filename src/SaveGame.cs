/*
 * Keeps Hashtables by id in static memory for the running game, plus one bus texture that survives
 * scene loads. Save overwrites any earlier entry for the id. Load returns null for an unknown id,
 * and Clear drops one entry or all of them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class SaveGame
{

    private static Dictionary<string, Hashtable> dataMap;
    private static Texture2D busTexture;
    public static void Save(string id, Hashtable data)
    {
        if (dataMap == null)
            dataMap = new Dictionary<string, Hashtable>();
        dataMap[id] = data;
    }

    public static Hashtable Load(string id)
    {
        if (dataMap == null)
            dataMap = new Dictionary<string, Hashtable>();
        if (dataMap.ContainsKey(id))
            return dataMap[id];
        return null;
    }


    public static void SetBusTexture(Texture2D texture)
    {
        // The previous texture is destroyed, so callers must stop using it once a new one is set.
        if (busTexture != null)
            GameObject.Destroy(busTexture);
        busTexture = texture;
        Debug.Log("Saving bus texture " + texture.width + "," + texture.height);
        GameObject.DontDestroyOnLoad(busTexture);
    }

    public static Texture2D GetBusTexture()
    {
        return busTexture;
    }


    public static void Clear(string id)
    {
        if (dataMap != null)
            dataMap.Remove(id);
    }

    public static void Clear()
    {
        dataMap = new Dictionary<string, Hashtable>();

    }
}
