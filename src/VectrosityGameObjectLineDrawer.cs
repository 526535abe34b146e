/*
 * Adds a VectrosityLineDrawer to its own GameObject, gives it this object's position as the point
 * source, and passes colour, start, stop and clear calls through to it.
 */
using UnityEngine;

public class VectrosityGameObjectLineDrawer : MonoBehaviour {

    private VectrosityLineDrawer drawer;
    public Material material;
    public float lineWidth = 15;
    public float drawInterval = 0.1f;

    void Awake()
    {
        // Inspector values are copied once here, so later edits to lineWidth, drawInterval or
        // material do not reach the drawer.
        drawer = gameObject.AddComponent<VectrosityLineDrawer>();
        drawer.lineInput = new GetLineInput(lineInput);
        drawer.lineWidth = lineWidth;
        drawer.drawInterval = drawInterval;
        drawer.material = material;
    }

    void Start()
    {

    }

    public void SetColor(Color _color)
    {
        drawer.SetColor(_color);
    }

    Vector3 lineInput()
    {
        return transform.position;
    }

    public void StartDrawing()
    {
        drawer.StartDrawing();
    }

    public void StopDrawing()
    {
        drawer.StopDrawing();
    }

    public void Clear()
    {
        drawer.Clear();
    }

}
