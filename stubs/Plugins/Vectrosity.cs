// Stand-in for the Vectrosity plug-in, written from the game's callers (VectrosityLineDrawer): a
// VectorLine holds its points, material, width, colours and texture scale. Nothing is rendered.
using UnityEngine;

public enum LineType
{
	Continuous
}

public enum Joins
{
	Fill
}

public class VectorLine
{
	public string name;
	public Vector3[] points;
	public Material material;
	public float lineWidth;
	public LineType lineType;
	public Joins joins;
	public float textureScale = 1f;

	Color[] colors;

	public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType, Joins joins)
	{
		this.name = name;
		this.points = points;
		this.material = material;
		this.lineWidth = width;
		this.lineType = lineType;
		this.joins = joins;
	}

	/// <summary>One colour for each point, as the game sets them.</summary>
	public Color[] lineColors
	{
		get { return colors; }
		set { colors = value; }
	}

	/// <summary>Takes these points in place of the old ones.</summary>
	public void Resize(Vector3[] newPoints)
	{
		points = newPoints;
	}
}

public static class Vector
{
	/// <summary>Draws the line in the world with its current points: nothing is rendered.</summary>
	public static void DrawLine3D(VectorLine line)
	{
	}

	public static void SetTextureScale(VectorLine line, float textureScale)
	{
		if (line != null)
		{
			line.textureScale = textureScale;
		}
	}

	/// <summary>Removes the line and clears the caller's reference to it.</summary>
	public static void DestroyLine(ref VectorLine line)
	{
		line = null;
	}
}
