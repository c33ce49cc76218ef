// Stand-in for 2D Toolkit's tk2dTextMesh: the text, tint and own scale of a label. No font and no
// drawing: the renderer's mesh is sized as if each character were 0.5 x 1 units, rebuilt at once on
// every change (so Commit finds it up to date).
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour
{
	const float CharWidth = 0.5f, LineHeight = 1f;

	string _text = "";
	Color _color = Color.white;
	Vector3 _scale = Vector3.one;

	public string text
	{
		get { return _text; }
		set
		{
			_text = value ?? "";
			Commit();
		}
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public Vector3 scale
	{
		get { return _scale; }
		set
		{
			_scale = value;
			Commit();
		}
	}

	/// <summary>Rebuilds the mesh for the current text and scale.</summary>
	public void Commit()
	{
		Renderer mesh = GetComponent<Renderer>();
		if (mesh == null)
			return;
		string[] lines = _text.Split('\n');
		int longest = 0;
		foreach (string line in lines)
			longest = line.Length > longest ? line.Length : longest;
		mesh.meshSize = new Vector3(longest * CharWidth * _scale.x, lines.Length * LineHeight * _scale.y, 0f);
	}
}
