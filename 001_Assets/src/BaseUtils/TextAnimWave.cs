using UnityEngine;

[RequireComponent (typeof(SpriteText))]
public class TextAnimWave : MonoBehaviour 
{
	public float animSpeed = 16f;
	public float amplitude = 1.2f;
	/// <summary>
	/// -1 repeats forever. Otherwise it is the number of passes over the text before Stop.
	/// </summary>
	public int replayCount = -1;
	public bool playAutomatically = true;
	public Color color;

	public int nCols = 2;
	public int nSteps = 2;
	private int _nRows = 2;

	private float _posX;				// position moved right
	private int _posXInt;			// rounded position
	private Vector3[] _verts;
	private Color[] _colors;
	private SpriteText _text;
	private int _nTotalCols;
	private Vector3[] _baseVerts;	// this is used to remove bending
	private Mesh _mesh;				// mesh we are updating
	private int _playCounter;
	private bool _lastCycle;
	private bool _inited;

	private void Awake()
	{
		_inited = false;
	}

	private void Start()
	{
		if (playAutomatically)
		{
			Play();
		}
	}

	private void Init()
	{
		if (_inited)
		{
			return;
		}

		_text = GetComponent(typeof(SpriteText)) as SpriteText; 
		_text.UpdateMesh();
		var mf = GetComponent(typeof(MeshFilter)) as MeshFilter; 
		_mesh = mf.sharedMesh;
		_verts = _mesh.vertices;
		_colors = _mesh.colors;
		_baseVerts = new Vector3[_verts.Length];
		// this is how many wide total (e.g. for Powder Blue 5 -> 23)
		_nTotalCols = _verts.Length / ((_nRows * nSteps));
		
		// backup verts
		for (int i = 0; i < _verts.Length; i++)
			_baseVerts[i] = _verts[i];

		for (int i = 0; i < _colors.Length; i++)
		{
			_colors[i] = (GetComponent(typeof(SpriteText)) as SpriteText).Color;
		}

		_inited = true;
	}

	public void Play()
	{
		_posX = 0;
		_posXInt = -1;// back up one so we see change 0 -> 0
		enabled = true;
		playCounter = 0;

		if (_colors != null)
		{
			// restore color
			for (int i = 0; i < _colors.Length; i++)
			{
				_colors[i] = (GetComponent(typeof(SpriteText)) as SpriteText).Color;
			}
		}
	}

	public void Stop()
	{
		enabled = false;

		// restore color
		for (int i = 0; i < _colors.Length; i++)
		{
			_colors[i] = color;
		}
	}

	/// <summary>
	/// Setting the counter also flags the final pass, during which GetVertexIndex stops wrapping.
	/// With replayCount 3 the flag is set once the counter reaches 2.
	/// </summary>
	int playCounter
	{
		get { return _playCounter; }
		set 
		{ 
			_playCounter = value; 
			_lastCycle = (replayCount != -1 && _playCounter >= replayCount - 1); 
		}
	}

	void Update() 
	{
		if (!_inited)
		{
			Init();
		}

		// if we have changed position index by rounding, only then update everything
		int posXInt = Mathf.RoundToInt(_posX);
		// The mesh is rebuilt only when the rounded position changes, not every frame.
		if (_posXInt != posXInt)
		{
			_posXInt = posXInt;

			// remove all bending
			RemoveSFX();

			if (replayCount != -1 && _playCounter >= replayCount)
			{
				Stop();
			}
			else
			{
				ApplySFX();
			}

			// Stop only changes the arrays; this upload is what shows the restored colors.
			_mesh.vertices = _verts;
			_mesh.colors = _colors;
		}

		// increment position
		_posX += Time.deltaTime * animSpeed;

		// don't go over maximum, text length
		if (_posX >= _nTotalCols)
		{
			// Subtract instead of resetting, so time past the end carries into the next pass.
			_posX -= _nTotalCols;

			playCounter++;
		}
	}

	// change back all changed vertices to their base values
	private void RemoveSFX()
	{
		for (int i = 0; i < _verts.Length; i++)
		{
			_verts[i] = _baseVerts[i];
		}
	}

	private void ApplySFX()
	{
		int index = -1;

		for (int col = 0; col < nCols; col++)
		{
			for (int row = 0; row < _nRows; row++)
			{
				int globalRow = (col * _nRows) + row;

				index = GetVertexIndex(globalRow);
				if (index != -1)
				{
					_verts[index].y = _verts[index].y * amplitude;
				}
			}
		}

		// after we have current index fill rest of colors up to that vertex
		// with player color so completed letters are also colored
		for (int i = 0; i <= index; i++)
		{
			_colors[i] = color;
		}
	}

	/// <summary>
	/// Vertex index for a band row at the current step: _posXInt * _nRows * nSteps + row. E.g. with
	/// posXInt 3, nSteps 2 and row 1: 3 * 2 * 2 + 1 = 13. Past the end it wraps to the start,
	/// except on the final pass, where -1 skips it.
	/// </summary>
	private int GetVertexIndex(int row)
	{
		int index = (_posXInt * _nRows * nSteps) + row;

		if (index >= _verts.Length)
		{
			if (_lastCycle)
			{
				index = -1;
			}
			else
			{
				index -= _verts.Length;
			}
		}

		return index;
	}
}
