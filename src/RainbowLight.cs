/*
 * Cycles a mesh's vertex colors through the hue wheel, starting at an offset of id times 20
 * degrees modulo 360, so id 3 starts at 60.
 */
using UnityEngine;

public class RainbowLight : MonoBehaviour {

    [SerializeField]
    MeshFilter meshFilter;

    Mesh mesh;

    [SerializeField]
    float id = 0;

    float hue = 0;

    int verticeCount;

    [SerializeField]
    Color color;

    public float huePerSecond = 360;

    float hueIncreasePerId = 20;

    // Use this for initialization
    void Start() {
        mesh = meshFilter.mesh;

        verticeCount = mesh.vertices.Length;

        mesh.MarkDynamic();

        hue += (id * hueIncreasePerId) % 360;
    }

    void SetColor(Color color) {
        Color[] colors = new Color[verticeCount];

        for(int i = 0; i < colors.Length; i++) {
            colors[i] = color;
        }

        mesh.colors = colors;

    }

    // Update is called once per frame
    void Update() {

        // At the default 360 degrees per second, hue 350 plus a 0.05 second frame gives 368,
        // wrapped to 8.
        hue = (hue + huePerSecond * Time.deltaTime) % 360;
        color = HSBColorModel.FromAhsb(255, hue, 1.0f, 0.5f);
        SetColor(color);
    }
}
