// Stand-in for EZ GUI's SpriteText (EZ GUI): keeps text, colour, size, alignment, anchor and hidden state and lays the
// text out with fixed-advance glyphs (half the character size wide, colour tags not counted, word-wrapped at
// maxWidth); nothing is drawn.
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

	public string Text
	{
		get { return text; }
		set { text = value == null ? "" : value; }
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
	}

	public void SetAlignment(Alignment_Type a)
	{
		alignment = a;
	}

	public void SetCharacterSize(float size)
	{
		characterSize = size;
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
