/*
 * Pools building instances in numbered groups per size, where each group holds one instance per
 * prefab of that size, tagged with its group index and with its prefab index as type id. Other
 * code takes buildings through the static GetAvailableBuilding or GetBuilding and gives them back
 * with MakeAvailable, which files each one by its size and group. Awake must run before any static
 * call, since it creates the lists, and missing groups are built on demand.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class BuildingPool : MonoBehaviour {
    [SerializeField]
    GameObject[] largePrefabs;

    [SerializeField]
    GameObject[] smallPrefabs;

    [SerializeField]
    int preAllocateGroups = 3;

    static BuildingPool instance;

    /// <summary>
    /// Outer index is the group id; each inner list holds the buildings of that group currently
    /// free to take.
    /// </summary>
    static List<List<Building>> availableBuildingsLarge;
    static List<List<Building>> availableBuildingsSmall;

    void Awake() {
        if(instance != null) {
            // Only logs; the lists are still recreated and the newer object replaces the old one.
            Debug.LogError("BuildingPool instance already present!");
        }

        availableBuildingsLarge = new List<List<Building>>();
        availableBuildingsSmall = new List<List<Building>>();

        instance = this;
    }

    /// <summary>
    /// Returns the free building with this type id in one group without taking it off the free
    /// list, or null if that group has none of that type.
    /// </summary>
    public static Building GetBuilding(int typeId, int groupId, Building.BuildingSize size) {
        List<List<Building>> buildingList = size == Building.BuildingSize.Small ? availableBuildingsSmall : availableBuildingsLarge;

        // Grows the groups up to the requested id, e.g. with 3 Large groups and groupId 4, groups
        // 3 and 4 are created.
        while(buildingList.Count <= groupId) {
            instance.CreateGroup(size);
        }

        List<Building> list = GetList(size, groupId);
        foreach(Building building in list) {
            if(building.typeId == typeId) {
                return building;
            }
        }

        return null;
    }

    // Use this for initialization
    void Start() {
        for(int i = 0; i < preAllocateGroups; i++) {
            CreateGroup(Building.BuildingSize.Large);
            CreateGroup(Building.BuildingSize.Small);
        }
    }

    void CreateGroup(Building.BuildingSize size) {
        List<List<Building>> allGroups = (size == Building.BuildingSize.Large) ? availableBuildingsLarge : availableBuildingsSmall;
        // A new group's id is its index, so group ids stay equal to positions in the outer list.
        int groupId = allGroups.Count;
        allGroups.Add(new List<Building>());
        Building building;

        GameObject obj;

        GameObject[] prefabs = (size == Building.BuildingSize.Large) ? largePrefabs : smallPrefabs;

        for(int i = 0; i < prefabs.Length; i++) {
            obj = Instantiate(prefabs[i]) as GameObject;

            building = obj.GetComponent<Building>();
            building.poolGroup = groupId;
            building.typeId = i;
            MakeAvailable(building);
        }
    }

    // Update is called once per frame
    void Update() {

    }

    /// <summary>
    /// A size other than Large or Small leaves the result null.
    /// </summary>
    static List<Building> GetList(Building.BuildingSize size, int groupId) {
        List<Building> list = null;
        switch(size) {
            case Building.BuildingSize.Large:
            list = availableBuildingsLarge[groupId];
            break;
            case Building.BuildingSize.Small:
            list = availableBuildingsSmall[groupId];
            break;
        }

        return list;
    }

    public static void MakeAvailable(Building building) {
        GetList(building.GetSize(), building.poolGroup).Add(building);
    }

    public static void MakeUnAvailable(Building building) {
        GetList(building.GetSize(), building.poolGroup).Remove(building);
    }

    public static Building GetAvailableBuilding(Building.BuildingSize size) {
        List<Building> list = null;
        List<List<Building>> outerList = (size == Building.BuildingSize.Large) ? availableBuildingsLarge : availableBuildingsSmall;

        int i = 0;
        // Takes the first group with any free building, so lower groups are drained first.
        for(i = 0; i < outerList.Count; i++) {
            list = GetList(size, i);
            if(list.Count > 0) {
                break;
            }
            else {
                list = null;
            }

        }

        // Every group is empty: a fresh group is built, and it is the last one in the outer list.
        if(list == null) {
            Debug.Log("old count " + outerList.Count);
            instance.CreateGroup(size);
            Debug.Log("new count " + outerList.Count);

            list = GetList(size, outerList.Count - 1);
        }

        int index = 0;
        // Removing it takes the building out of the pool until MakeAvailable files it again.
        Building building = list[index];
        list.RemoveAt(index);
        return building;
    }

}
