// Stand-in for EZ GUI's SpriteText (EZ GUI): keeps text, colour, size, alignment, anchor and hidden state and lays the
// text out with fixed-advance glyphs (half the character size wide, colour tags not counted, word-wrapped at
// maxWidth). UpdateMesh builds one quad per glyph; nothing is drawn.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class SpriteText : MonoBehaviour
{
	public enum Alignment_Type
	{
		Left,
		Center,
		Right
	}

	public enum Anchor_Pos
	{
		Upper_Left,
		Upper_Center,
		Upper_Right,
		Middle_Left,
		Middle_Center,
		Middle_Right,
		Lower_Left,
		Lower_Center,
		Lower_Right
	}

	const float Advance = 0.5f;
	const float LineSpacing = 1.1f;
	static readonly Regex ColorTag = new Regex(@"\[#[0-9A-Fa-f]{6,8}\]");

	public float characterSize = 1f;
	public float maxWidth;
	public Alignment_Type alignment;
	public Anchor_Pos anchor;
	public Color color = Color.white;
	string text = "";
	bool hidden;
	Mesh mesh;

	public string Text
	{
		get { return text; }
		set
		{
			text = value == null ? "" : value;
			Refresh();
		}
	}

	public Color Color
	{
		get { return color; }
		set { SetColor(value); }
	}

	public float BaseHeight
	{
		get { return characterSize; }
	}

	public float TotalWidth
	{
		get
		{
			float w = 0f;
			foreach (string line in Lines())
				w = Mathf.Max(w, GetWidth(line));
			return w;
		}
	}

	public Vector3 UnclippedTopLeft
	{
		get { return transform.TransformPoint(TopLeft()); }
	}

	public Vector3 UnclippedBottomRight
	{
		get { return transform.TransformPoint(TopLeft() + new Vector3(TotalWidth, -TotalHeight(), 0f)); }
	}

	protected virtual void Awake()
	{
		mesh = null;
		if (GetComponent<MeshFilter>() == null)
			gameObject.AddComponent<MeshFilter>();
		if (GetComponent<MeshRenderer>() == null)
			gameObject.AddComponent<MeshRenderer>();
	}

	public float GetWidth(string s)
	{
		return ColorTag.Replace(s, "").Length * characterSize * Advance;
	}

	public void SetColor(Color c)
	{
		color = c;
		Refresh();
	}

	public void SetAlignment(Alignment_Type a)
	{
		alignment = a;
		Refresh();
	}

	public void SetCharacterSize(float size)
	{
		characterSize = size;
		Refresh();
	}

	public void Hide(bool state)
	{
		hidden = state;
		Renderer r = GetComponent<Renderer>();
		if (r != null)
			r.enabled = !state;
	}

	public bool IsHidden()
	{
		return hidden;
	}

	public void UpdateMesh()
	{
		MeshFilter mf = GetComponent<MeshFilter>();
		if (mf == null)
			mf = gameObject.AddComponent<MeshFilter>();
		if (mesh == null)
			mesh = new Mesh();
		mf.sharedMesh = mesh;
		List<Vector3> verts = new List<Vector3>();
		List<int> tris = new List<int>();
		Vector3 origin = TopLeft();
		float total = TotalWidth, adv = characterSize * Advance, y = origin.y;
		foreach (string line in Lines())
		{
			string visible = ColorTag.Replace(line, "");
			float x = origin.x + (alignment == Alignment_Type.Left ? 0f : (total - GetWidth(line)) * (alignment == Alignment_Type.Center ? 0.5f : 1f));
			for (int i = 0; i < visible.Length; i++, x += adv)
			{
				int v = verts.Count;
				verts.Add(new Vector3(x, y, 0f));
				verts.Add(new Vector3(x + adv, y, 0f));
				verts.Add(new Vector3(x, y - characterSize, 0f));
				verts.Add(new Vector3(x + adv, y - characterSize, 0f));
				tris.AddRange(new int[] { v, v + 1, v + 2, v + 2, v + 1, v + 3 });
			}
			y -= characterSize * LineSpacing;
		}
		Color[] colors = new Color[verts.Count];
		for (int i = 0; i < colors.Length; i++)
			colors[i] = color;
		mesh.Clear();
		mesh.vertices = verts.ToArray();
		mesh.colors = colors;
		mesh.triangles = tris.ToArray();
	}

	void Refresh()
	{
		if (mesh != null)
			UpdateMesh();
	}

	List<string> Lines()
	{
		List<string> lines = new List<string>();
		foreach (string para in text.Split('\n'))
		{
			string line = "";
			foreach (string word in para.Split(' '))
			{
				string next = line.Length == 0 ? word : line + " " + word;
				if (maxWidth > 0f && line.Length > 0 && GetWidth(next) > maxWidth)
				{
					lines.Add(line);
					line = word;
				}
				else
					line = next;
			}
			lines.Add(line);
		}
		return lines;
	}

	float TotalHeight()
	{
		return characterSize * (1f + (Lines().Count - 1) * LineSpacing);
	}

	Vector3 TopLeft()
	{
		int a = (int)anchor;
		return new Vector3(-TotalWidth * (a % 3) * 0.5f, TotalHeight() * (a / 3) * 0.5f, 0f);
	}
}
