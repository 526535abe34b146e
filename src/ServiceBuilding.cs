/*
 * Picks one service minigame, gas, washing or painting, each time its patch activates, shows the
 * matching building and sign, and sets every stop situation to the matching type. The choice comes
 * from a save entry keyed by the patch name when one exists, and OnDestroy writes it while the
 * patch is active, so a minigame trip returns to the same building. Stopping the bus records this
 * patch as the entered depot and loads the minigame half a second later; on the next activation
 * the depot animal waits if this was that patch and waves otherwise.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ServiceBuilding : MonoBehaviour {

    public Renderer markerRenderer;

    public Patch patch;

    public List<StopSituation> stopSituations;

    Transform busTransform;

    Bus bus;

    StopSituation inSituation;

    MinigameType game;

    /// <summary>
    /// Static and created once, so all service buildings draw from the same list.
    /// </summary>
    static RandomList<MinigameType> randomList;

    bool active;

    public Renderer customizeBuilding;
    public Renderer gasBuilding;
    public Renderer washBuilding;

    Dictionary<MinigameType, Renderer> game2building;
    Dictionary<MinigameType, StopSituation.SituationType> game2situationType;

    public ServiceBuildingSign depotSign;

    void Awake() {
        if(randomList == null) {

            List<MinigameType> candidates = new List<MinigameType>();
            candidates.Add(MinigameType.Gas5);
            candidates.Add(MinigameType.Washing4);
            candidates.Add(MinigameType.Painting6);

            randomList = new RandomList<MinigameType>(candidates);
        }

        game2situationType = new Dictionary<MinigameType, StopSituation.SituationType>();
        game2building = new Dictionary<MinigameType, Renderer>();

        game2building[MinigameType.Gas5] = gasBuilding;
        game2building[MinigameType.Washing4] = washBuilding;
        game2building[MinigameType.Painting6] = customizeBuilding;

        game2situationType[MinigameType.Gas5] = StopSituation.SituationType.Gas;
        game2situationType[MinigameType.Washing4] = StopSituation.SituationType.Washing;
        game2situationType[MinigameType.Painting6] = StopSituation.SituationType.Painting;

        markerRenderer.enabled = false;

    }

    // Use this for initialization
    void Start() {
        bus = Bus.GetInstance();
        busTransform = bus.GetTransform();

        stopSituations.ForEach(s => s.onBusStopped += OnBusStopped);
        stopSituations.ForEach(s => s.onBusTouch += OnBusTouch);
        stopSituations.ForEach(s => s.onBusDrivingIn += OnBusDrivingIn);

        if(patch == null) {
            Debug.LogError("Patch was not assigned on depot!");
        }


        patch.onActiveChange += OnPatchActiveChange;
        patch.onBusExit += OnBusExitPatch;

    }

    void OnBusExitPatch(Patch patch) {
    }

    [SerializeField]
    DepotAnimal depotAnimal;

    void OnBusDrivingIn(StopSituation situationIn) {
        depotAnimal.Wait(true);
    }

    void OnPatchActiveChange(Patch patch, bool _active) {
        active = _active;

        // Situations are switched on and off with the patch.
        stopSituations.ForEach(s => s.Toggle(active));

        if(active) {

            string key = patch.name + "_servicebuilding";
            Hashtable data = SaveGame.Load(key);

            if(data != null) {
                game = (MinigameType)((int)data["game"]);
                // Cleared after reading, so only the first activation after a save reuses that
                // game; later ones pick randomly again.
                SaveGame.Clear(key);

            }
            else {
                game = randomList.GetAny();
            }

            foreach(KeyValuePair<MinigameType, Renderer> kvp in game2building) {
                // Exactly one building renderer stays on, e.g. Washing4 shows only washBuilding.
                kvp.Value.enabled = kvp.Key == game;
            }

            foreach(StopSituation situation in stopSituations) {
                situation.SetSituationType(game2situationType[game]);
            }

            if(depotSign == null) {
                Debug.LogError("Sign was not set on depot!");
            }
            else {
                depotSign.SetForMinigame(game);
            }


            data = SaveGame.Load("entered_servicedepot");

            if(data != null) {

                // Name of the patch whose depot the bus last stopped at; this entry is not cleared
                // here, so it persists across activations.
                string name = data["name"] as string;

                string ourName = patch.name;

                if(name == ourName) {
                    depotAnimal.Wait(false);
                }
                else {
                    depotAnimal.Wave();
                }

            }
            else {
                depotAnimal.Wave();
            }
        }
    }

    void OnBusTouch(StopSituation situationIn) {
        // The bus touching one situation switches the others off.
        foreach(StopSituation situation in stopSituations) {
            if(situation != situationIn) {
                situation.Toggle(false);
            }
        }
    }

    void OnBusStopped(StopSituation situation) {
        inSituation = situation;

        Hashtable data = new Hashtable();
        data["name"] = patch.name;
        SaveGame.Save("entered_servicedepot", data);

        // Saves first, then loads the minigame after a half-second delay through Invoke.
        Invoke("LoadGame", 0.5f);
    }

    void LoadGame() {
        PandaBusLoader.LoadMinigame(game);

    }

    void Continue() {
        inSituation.Release();
    }

    // Update is called once per frame
    void Update() {

    }

    void OnDestroy() {
        if(active) {
            // Saved only while active, so an inactive building leaves no entry and picks randomly
            // next time.
            Hashtable data = new Hashtable();
            data["game"] = game;
            SaveGame.Save(patch.name + "_servicebuilding", data);
        }
    }
}
