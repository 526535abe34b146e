/*
 * Shows the one renderer matching a minigame and hides the other two; the map is built in Start,
 * so SetForMinigame needs Start to have run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class ServiceBuildingSign : MonoBehaviour {
   
    [SerializeField]
    Renderer paintingRenderer;

    [SerializeField]
    Renderer gasRenderer;

    [SerializeField]
    Renderer washingRenderer;

    Dictionary<MinigameType, Renderer> game2renderer;

    private void Start() {
        game2renderer = new Dictionary<MinigameType, Renderer>();

        game2renderer[MinigameType.Painting6] = paintingRenderer;
        game2renderer[MinigameType.Gas5] = gasRenderer;
        game2renderer[MinigameType.Washing4] = washingRenderer;

    }

    public void SetForMinigame(MinigameType game) {
        foreach(KeyValuePair<MinigameType, Renderer> kvp in game2renderer) {
            // A game not in the map hides all three.
            kvp.Value.enabled = kvp.Key == game;
        }


    }
}
