/*
 * Builds a flat quad on this object's MeshFilter, sized so each texel of the material's main
 * texture covers a fixed world distance. Update compares the tint color and texture dimensions
 * with cached values and rebuilds the mesh only when they differ. Start first makes an empty
 * zero-size quad, then runs one check.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[ExecuteInEditMode]
[RequireComponent(typeof(MeshRenderer))]
public class TexturePlane : MonoBehaviour
{
    private float pixelSize;
    private Color prevColor;
    private Vector2 prevTextureSize;
    private Mesh mesh;

    public float orthoCameraHeight = 1;
    public int screenHeight = 768;

    public Color color = Color.white;

    void Start()
    {
        {
            Resize(0, 0);
            UpdateNow();
        }
    }

    /// <summary>
    /// Stays 0 until Update has resized the quad at least once.
    /// </summary>
    public float GetPixelSize()
    {
        return pixelSize;
    }

    void Update()
    {
        if (prevColor != color)
        {
            prevColor = color;
            // Vertex colors are written only in Resize, so clearing the cached size forces a
            // rebuild that applies the new color.
            prevTextureSize = Vector2.zero;
        }

        if (renderer.sharedMaterial == null)
            return;

        Texture textureToUse = renderer.sharedMaterial.mainTexture;
        if (textureToUse == null)
            return;

        Vector2 textureSizeToUse = new Vector2(textureToUse.width, textureToUse.height);

        // A change to orthoCameraHeight or screenHeight alone does not trigger a rebuild until the
        // texture size or color also changes.
        if (textureSizeToUse != prevTextureSize)
        {
            prevTextureSize = textureSizeToUse;

            // With a camera height of 1 and a screen height of 768, pixelSize is 2/768 ≈ 0.0026,
            // so a 256-texel-wide texture gives a quad about 0.667 units wide.
            pixelSize = orthoCameraHeight / screenHeight;
            pixelSize *= 2;
            float worldWidth = textureToUse.width * pixelSize;
            float worldHeight = textureToUse.height * pixelSize;

            Resize(worldWidth, worldHeight);
        }
    }

    void Resize(float worldWidth, float worldHeight)
    {
        // The quad keeps one mesh and rebuilds it, so rebuilds leave no meshes behind; the counts
        // of vertices and triangles never change.
        if (mesh == null)
        {
            mesh = new Mesh();
        }

        Vector3[] vertices = new Vector3[4];

        // The quad's lower-left corner sits at the object's origin, not its center.
        vertices[0] = new Vector3(0, 0, 0);
        vertices[1] = new Vector3(worldWidth, 0, 0);
        vertices[2] = new Vector3(worldWidth, worldHeight, 0);
        vertices[3] = new Vector3(0, worldHeight, 0);

        Color[] colors = new Color[4];
        colors[0] = color;
        colors[1] = color;
        colors[2] = color;
        colors[3] = color;

        int[] triangles = new int[3 * 2];
        triangles[0] = 2;
        triangles[1] = 1;
        triangles[2] = 0;
        triangles[3] = 3;
        triangles[4] = 2;
        triangles[5] = 0;

        Vector2[] uvs = new Vector2[4];
        uvs[0] = new Vector2(0, 0);
        uvs[1] = new Vector2(1, 0);
        uvs[2] = new Vector2(1, 1);
        uvs[3] = new Vector2(0, 1);

        mesh.vertices = vertices;
        mesh.colors = colors;
        mesh.triangles = triangles;
        mesh.uv = uvs;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();

        GetComponent<MeshFilter>().mesh = mesh;

        GetComponent<MeshRenderer>().enabled = false;
        GetComponent<MeshRenderer>().enabled = true;
    }

    public void UpdateNow()
    {
        Update();
    }

}
