/*
 * Records a path from a sampled point source and renders it as a Vectrosity VectorLine. While
 * drawing is on, Update samples lineInput at most once per drawInterval of real time and keeps
 * points at least minDrawDistance apart. AddPoint creates the line when the second point arrives
 * and redraws it on each later point, while Clear and SetPoints replace the line and its points.
 */
using UnityEngine;
using System.Collections.Generic;

public class VectrosityLineDrawer : MonoBehaviour {

	public GetLineInput lineInput;
	public Material material;
	public float lineWidth = 15;
	public float drawInterval = 0.1f;
	private float minDrawDistance = 0.01f;
	
	private Color color = Color.white;

	private bool drawing;
	private float lastDrawTime;
	
	private List<Vector3> points;
	private VectorLine lineGraphic;

	void Awake ()
	{
		points = new List<Vector3>();
	}
	
	void Start () {
		
	}
	
	void Update () 
	{
		// realtimeSinceStartup ignores Time.timeScale; with interval 0.1 at 60 fps a point is
		// sampled about every sixth or seventh frame.
		if(drawing && Time.realtimeSinceStartup - lastDrawTime > drawInterval)
		{
			lastDrawTime = Time.realtimeSinceStartup;

			Vector3 linePoint = lineInput();
            // z is forced to this object's depth so every point lies in one plane.
            linePoint.z = this.transform.position.z;
			
			if(points.Count == 0)
			{
				AddPoint(linePoint);
			}
			else
			{
				Vector3 lastPoint = points[points.Count - 1];

				// Samples closer than 0.01 to the previous point are dropped, so a still source
				// adds nothing.
				if(Vector3.Distance(linePoint, lastPoint) >= minDrawDistance)
				{
					AddPoint(linePoint);
				}
			}
		}
	}

	public List<Vector3> GetPoints()
	{
		if(points != null)
		{
			// Returns a copy, so callers cannot alter the stored points.
			return new List<Vector3>(points);
		}
		else
		{
			return new List<Vector3>();
		}
	}

	public bool IsDrawing()
	{
		return drawing;
	}

	public void StartDrawing()
	{
		drawing = true;
	}

	public void StopDrawing()
	{
		drawing = false;
	}

	public void Clear()
	{
		if(lineGraphic != null)
		{
			Vector.DestroyLine(ref lineGraphic);
		}
		
		// After clearing, the next two AddPoint calls create a fresh line.
		points.Clear();
	}
	
	public void DrawPoints(List<Vector3> _points)
	{
		if(points.Count > 1)
		{
            if (lineGraphic != null)
            {
                List<Vector3> newList = new List<Vector3>(_points);
                // One colour per point, all set to the current colour.
                Color[] colors = new Color[newList.Count];
                for (int i = 0; i < colors.Length; i++)
                {
                    colors[i] = this.color;
                }

                lineGraphic.lineColors = colors;

				lineGraphic.Resize(newList.ToArray());

                Vector.SetTextureScale(lineGraphic, 1f);
                Vector.DrawLine3D(lineGraphic);
            }
		}
	}

    public void SetColor(Color _color)
    {
        this.color = _color;
        DrawPoints(points);
    }

	public void AddPoint(Vector3 point)
	{
		points.Add(point);

		// Vector Line requires min 2 points
		if(points.Count == 2)
		{
			lineGraphic = new VectorLine (string.Empty, points.ToArray(), material, lineWidth, LineType.Continuous, Joins.Fill);
		}
		
		if(points.Count >= 2)
		{
			DrawPoints(points);
		}
	}

	public void SetPoints(List<Vector3> _points)
	{
		// The caller's list is kept, not copied, so later AddPoint calls append to it.
		this.points = _points;
		
		if(lineGraphic != null)
		{
			Vector.DestroyLine(ref lineGraphic);
		}
		
		lineGraphic = new VectorLine (string.Empty, points.ToArray(), material, lineWidth, LineType.Continuous, Joins.Fill);
	}
	
	void OnDestroy()
	{
		Vector.DestroyLine(ref lineGraphic);
	}
}
