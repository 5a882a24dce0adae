// Stand-in for EZ GUI's SpriteRoot (EZ GUI / SpriteManager 2): keeps size, anchor, colour, material, texture, UVs
// and hidden state; its render camera defaults to the UIManager's camera. Draws nothing.
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class SpriteRoot : MonoBehaviour
{
	public enum ANCHOR_METHOD
	{
		UPPER_LEFT,
		UPPER_CENTER,
		UPPER_RIGHT,
		MIDDLE_LEFT,
		MIDDLE_CENTER,
		MIDDLE_RIGHT,
		BOTTOM_LEFT,
		BOTTOM_CENTER,
		BOTTOM_RIGHT
	}

	public float width;
	public float height;
	public ANCHOR_METHOD anchor;
	public Vector2 bleedCompensation;
	public Color color = Color.white;
	Camera _renderCamera;
	Rect uvs;
	bool hidden;

	public Camera renderCamera
	{
		get { return _renderCamera != null ? _renderCamera : UIManager.UICamera(); }
		set { _renderCamera = value; }
	}

	protected virtual void Awake()
	{
		if (GetComponent<MeshFilter>() == null)
			gameObject.AddComponent<MeshFilter>();
		if (GetComponent<MeshRenderer>() == null)
			gameObject.AddComponent<MeshRenderer>();
	}

	public void SetSize(float w, float h)
	{
		width = w;
		height = h;
	}

	public void SetAnchor(ANCHOR_METHOD a)
	{
		anchor = a;
	}

	public void SetColor(Color c)
	{
		color = c;
	}

	public void SetMaterial(Material m)
	{
		GetComponent<Renderer>().sharedMaterial = m;
	}

	public void SetTexture(Texture2D tex)
	{
		GetComponent<Renderer>().material.mainTexture = tex;
	}

	public void SetUVs(Rect r)
	{
		uvs = r;
	}

	public void Hide(bool tf)
	{
		hidden = tf;
		Renderer r = GetComponent<Renderer>();
		if (r != null)
			r.enabled = !tf;
	}

	public bool IsHidden()
	{
		return hidden;
	}
}
