using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This pool class instantiates the driving game animals. It does this in an initial grouping that consists of
/// one animal for each type passed in the prefabs array.
/// </summary>
public class DrivingGameAnimalPool : MonoBehaviour {

    /// <summary>
    /// The prefabs of all animal types.
    /// </summary>
    [SerializeField]
    GameObject[] prefabs;
	
    /// <summary>
    /// How many animals to pre-allocate. Each instantiation process creates one instance of each
    /// prefab passed in prefabs array.
    /// </summary>
    [SerializeField]
    int preAllocate = 4;
    
    /// <summary>
    /// The available animals. Available means they are created, but not used yet.
    /// </summary>
    static List<List<DrivingGameAnimal>> availableAnimals;
    /// <summary>
    /// This is public, so the inspector shows group 0 as a live reference rather than a copy.
    /// </summary>
    public List<DrivingGameAnimal> availableAnimalsCopy;

    static DrivingGameAnimalPool instance;
    
    void Awake(){
        // A second pool only logs an error. The static list and instance still belong to the first
        // pool.
        if (instance != null){
            Debug.LogError("Other DrivingGameAnimalPool already present!");
            return;
        }
        instance = this;
        availableAnimals = new List<List<DrivingGameAnimal>>();
	}
	
	void Start () {
        // A second pool adds no groups either.
        if (instance != this){
            return;
        }
        // first create the initial groups
        for (int i = 0; i < preAllocate; i++){
            CreateGroup();                        
        }
        // With preAllocate 0 no group exists yet; groups are then created on demand.
        if (availableAnimals.Count > 0){
            availableAnimalsCopy = availableAnimals[0];
        }
	}
	
    /// <summary>
    /// Creates one group of animals that consists of one instance of each passed prefab.
    /// In other words: To get 10 instances of each prefab, we need to clal this method 10 times.
    /// </summary>
    void CreateGroup(){
        DrivingGameAnimal animal;
        GameObject animalObject;
        // The group id is the list index, which MakeAvailable and MakeUnAvailable rely on through
        // poolGroup.
        int groupId = availableAnimals.Count;
        // create new group
        availableAnimals.Add(new List<DrivingGameAnimal>());
        for(int i = 0; i < prefabs.Length; i++){
            animalObject = Instantiate(prefabs[i]) as GameObject;
            animal = animalObject.GetComponent<DrivingGameAnimal>();
            // remenber our typeId so we can use it to resolve the correct type of animal later.
            animal.typeId = i;
            // assign the new created animal to our current group
            animal.poolGroup = groupId;
            // mark the animal as available in the pool. This adds it to the availableAnimals member
            // so it can be used.
            MakeAvailable(animal);
        }
        Debug.Log("created group " + groupId);
    }

    void Update () {

    }
	
    /// <summary>
    /// Returns the animal with the specified animal type in the specified group.
    /// </summary>
    /// <returns>The animal.</returns>
    /// <param name="typeId">Type identifier.</param>
    /// <param name="groupId">Group identifier.</param>
    public static DrivingGameAnimal GetAnimal(int typeId, int groupId){
        // make sure, group exists
        while (availableAnimals.Count <= groupId){
            instance.CreateGroup();
        }
        Debug.Log("using group " + groupId);
        // find animal in requested group
        List<DrivingGameAnimal> animalGroup = availableAnimals[groupId];
        foreach (DrivingGameAnimal animal in animalGroup){
            if (animal.typeId == typeId){
                return animal;
            }
        }
        // The result is null when no animal of that type is currently available in the group.
        return null;
    }
	
    /// <summary>
    /// Returns a random animal any group.
    /// </summary>
    /// <returns>The available animal.</returns>
    public static DrivingGameAnimal GetAvailableAnimal(){
        // find an available animal in any group and return it.
        foreach(List<DrivingGameAnimal> group in availableAnimals){
            if (group.Count > 0){
                // The upper bound group.Count - 1 is passed as inclusive, in the same way 0 and 1
                // are used for the zebra side.
                int index = Mathf2.BetterRandomInt(0, group.Count - 1);
                return group[index];
            }
        }
        // if not available create new group and try again. This should not happen, because
        // We can calculate how many animals we will need
        instance.CreateGroup();
        // If every group is empty, a new group is created and the search runs again. When prefabs
        // is empty, this recursion never ends.
        return GetAvailableAnimal();
    }
    
    /// <summary>
    /// sets the passed animal to available in its pool group.
    /// </summary>
    /// <param name="animal">Animal.</param>
    public static void MakeAvailable(DrivingGameAnimal animal){
        // Nothing prevents duplicates, so calling this twice adds the animal twice.
        availableAnimals[animal.poolGroup].Add(animal);
    }
	
    /// <summary>
    /// Makes an animal unavaible in its group.
    /// </summary>
    /// <param name="animal">Animal.</param>
    public static void MakeUnAvailable(DrivingGameAnimal animal){
		availableAnimals[animal.poolGroup].Remove(animal);
	}
}
