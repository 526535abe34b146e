// Stand-in for the 2D Toolkit (tk2d) plug-in's text meshes, written from the game's callers: they
// hold the text set in code. Nothing is drawn.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	[SerializeField]
	string _text = "";

	/// <summary>The text to show at the next Commit().</summary>
	public string text
	{
		get { return _text; }
		set { _text = value; }
	}

	/// <summary>Shows the text set: nothing is drawn.</summary>
	public void Commit()
	{
	}
}

public class tk2dMultiFontTextMesh : MonoBehaviour
{
	[SerializeField]
	string _text = "";

	/// <summary>The text to show at the next Commit().</summary>
	public string text
	{
		get { return _text; }
		set { _text = value; }
	}

	/// <summary>Shows the text set: nothing is drawn.</summary>
	public void Commit()
	{
	}
}
