/*
 * Draws a progress bar as one mesh made of stacked copies of the sliced-sprite grid. Block 0 is
 * the background at full width, and each entry in bars adds one more block whose width is width
 * times its progress. GetMeshParams multiplies the one-block vertex and triangle counts by the
 * block count. The per-block Calculate methods then write each block into its own slice of the
 * shared arrays, starting at block index times the per-block count. SetBarProgress changes one bar
 * and rebuilds only that block's vertices in the existing mesh, shifting them by the current
 * position of mesh vertex 0.
 */
using UnityEngine;

/**
 * Based on SlicedSprite with the ability to control the progress bar
 */
[AddComponentMenu("Controls Library/Sliced Progress Bar")]
public class SlicedProgressBar : SlicedSprite
{
  /// <summary>
  /// Settings for one foreground bar: the colour for the first half of its columns, an optional
  /// second colour for the rest, an offset added to its vertices, and its fill fraction from 0 to
  /// 1.
  /// </summary>
  [System.Serializable]
  public class BarParam
  {
    public bool useColor2 = false;
    public Color color = Color.white;
    public Vector3 shift = Vector3.back;
    public float progress = 0.5f;
    public Color color2 = Color.white;
    
    public BarParam() {}
  }

  /// <summary>
  /// Each entry adds one mesh block drawn after the background block, in array order.
  /// </summary>
  public BarParam[] bars;

  /// <summary>
  /// The background block plus one per bar, so bar n is mesh block n + 1.
  /// </summary>
  protected int numBars { get { return 1 + bars.Length; } }
  
  private void Awake()
  {
    // With no array yet, set up one default bar on a horizontally stretching, X-flipped sprite
    // before Init builds the mesh.
    if (bars == null)
    {
      bars = new BarParam[1];
      bars[0] = new BarParam();
      
      stretching = STRETCHING_ORIENTATION.HORIZONTAL;
      flipX = true;
    }
    Init();
  }
  
  // Returns first bar progress
  public float GetProgress()
  {
    return GetBarProgress(0);
  }
  
  // Returns bar progress
  public float GetBarProgress(int barIndex)
  {
    return bars[barIndex].progress;
  }
  
  // Sets first bar progress
  public void SetProgress(float value, float valueMax)
  {
    SetBarProgress(0, value, valueMax);
  }
  
  // Sets first bar progress
  public void SetProgress(float value)
  {
    SetBarProgress(0, value);
  }
  
  // Sets bar progress
  public void SetBarProgress(int barIndex, float value, float valueMax)
  {
    // A zero maximum counts as full; otherwise the ratio is passed on, so 30 of 120 gives 0.25.
    SetBarProgress(barIndex, valueMax == 0 ? 1 : value / valueMax);
  }
  
  // Sets bar progress
  public void SetBarProgress(int barIndex, float value)
  {
    // The value is clamped to 0..1, and the mesh is touched only when the stored progress really
    // changes; the + 1 below skips the background block.
    value = Mathf.Clamp(value, 0, 1);
    if (!Mathf.Approximately(bars[barIndex].progress, value))
    {
      bars[barIndex].progress = value;
      UpdateVertices(barIndex + 1);
    }
  }
  
  // Update vertices
  protected void UpdateVertices(int barIndex)
  {
    // Reads the current mesh positions, recomputes only this block's slice and writes the whole
    // array back, so the other blocks keep their positions.
    Vector3[] vertices = _mesh.vertices;
    CalculateVertices(vertices, barIndex);
    UpdateAlign(barIndex, vertices);
    _mesh.vertices = vertices;
  }
  
  // Updates align
  protected void UpdateAlign(int barIndex, Vector3[] vertices)
  {
    // Adds the x and y of mesh vertex 0 to every vertex of this block. Vertex 0 is the
    // background's first corner, which is computed at the origin, so its stored position is the
    // offset the mesh already carries. SetBarProgress calls this only for blocks 1 and up.
    int start = (_numVertices / numBars) * barIndex;
    for (int i = start; i < start + vertices.Length / numBars; i++)
    {
      vertices[i].x += vertices[0].x;
      vertices[i].y += vertices[0].y;
    }
  }

  // MB: Called automatically to update colors
  protected override void UpdateColors(Color[] colors)
  {
    // Each block owns len colours. Vertices run column by column, so the first half of a block
    // covers its first columns and gets col1, and the rest get col2. With one bar on a 4×2 grid
    // there are 16 colours and len is 8, so 8..11 take the bar colour and 12..15 take color2.
    int len = colors.Length / numBars;
    int i = 0;
    for (int n = 0; n < numBars; n++)
    {
      Color col1 = n == 0 ? SpriteColor : bars[n - 1].color;
      Color col2 = n == 0 ? SpriteColor : (bars[n - 1].useColor2 ? bars[n - 1].color2 : bars[n - 1].color);
      for (int j = i; j < i + len / 2; j++)
      {
        colors[j] = col1;
      }
      for (int j = i + len / 2; j < i + len; j++)
      {
        colors[j] = col2;
      }
      i += len;
    }
  }

  // MB: Called automatically to calculate vertices
  protected override void CalculateVertices(Vector3[] vertices)
  {
    for (int i = 0; i < numBars; i++)
    {
      CalculateVertices(vertices, i);
    }
  }

  // MB: Called automatically to calculate UV coordinates
  protected override void CalculateUVs(Vector3[] vertices, Vector2[] uvs)
  {
    for (int i = 0; i < numBars; i++)
    {
      CalculateUVs(vertices, uvs, i);
    }
  }

  // MB: Called automatically to calculate triangles
  protected override void CalculateTriangles(int[] triangles)
  {
    for (int i = 0; i < numBars; i++)
    {
      CalculateTriangles(triangles, i);
    }
  }
  
  /// <summary>
  /// Writes one column of a block. x and z come from shift for all _numRows vertices. y runs from
  /// the bottom through the optional inner cap rows to the top, each raised by shift.y. A cap uses
  /// the full texture height when flipY is set and half of it otherwise, less the bleed margins,
  /// and never more than half the height.
  /// </summary>
  protected void CalculateColumnVertices(Vector3[] vertices, int i, Vector3 shift, int startVertex)
  {
    int vi = i * _numRows + startVertex;
    for (int j = 0; j < _numRows; j++)
    {
      vertices[vi + j].x = shift.x;
      vertices[vi + j].z = shift.z;
    }
    vertices[vi++].y = shift.y;
    if (ver)
    {
      float offset = textureSize.y - 2 * bleedCompensationY;
      if (!flipY) offset *= 0.5f;
      float d = Mathf.Clamp(offset * uiScale, 0, height * 0.5f);
      vertices[vi++].y = shift.y + d;
      vertices[vi++].y = shift.y + height - d;
    }
    // always use when horz || ver
    vertices[vi++].y = shift.y + height;
  }
  
  private void CalculateVertices(Vector3[] vertices, int barIndex)
  {
    int startVertex = (_numVertices / numBars) * barIndex;
    // Block 0 spans the full width; a bar spans width times its progress.
    float barWidth = width;
    if (barIndex > 0)
    {
      barWidth *= bars[barIndex - 1].progress;
    }
    Vector3 _Shift = barIndex > 0 ? bars[barIndex - 1].shift : Vector3.zero;
    
    int i = 0;
    CalculateColumnVertices(vertices, i++, _Shift, startVertex);
    if (hor)
    {
      float offset = textureSize.x - 2 * bleedCompensationX;
      if (!flipX) offset *= 0.5f;
      // Example: width 200, progress 0.25, texture 32 wide, bleed 1, uiScale 1, flipX set. Then
      // barWidth is 50 and the offset of 30 is clamped to 25, giving columns at 0, 25, 25 and 50.
      float left = Mathf.Clamp(offset * uiScale, 0, barWidth * 0.5f);
      // Only the first column keeps the bar's shift.x; later columns write x as positions from
      // zero, while shift.y and shift.z apply to every column.
      _Shift.x = left;
      CalculateColumnVertices(vertices, i++, _Shift, startVertex);
      _Shift.x = barWidth - left;
      CalculateColumnVertices(vertices, i++, _Shift, startVertex);
    }
    // always use
    _Shift.x = barWidth;
    CalculateColumnVertices(vertices, i++, _Shift, startVertex);
  }

  private void CalculateColumnUVs(Vector3[] vertices, Vector2[] uvs, int i, float x,
      int startVertex, Rect rect)
  {
    int vi = i * _numRows + startVertex;
    for (int j = 0; j < _numRows; j++)
    {
      uvs[vi + j].x = rect.x + x;
      uvs[vi + j].y = rect.y;
    }

    // to avoid light bleeding between sprites
    float v = (bleedCompensationY / textureSize.y) * rect.height;
    float w = rect.height - v;
    if (flipY && ver)
    {
      uvs[vi++].y += w;
      uvs[vi++].y += v;
      uvs[vi++].y += v;
      uvs[vi++].y += w;
    }
    else
    {
      uvs[vi++].y += v;
      if (ver)
      {
        uvs[vi++].y += 0.5f * rect.height;
        uvs[vi++].y += 0.5f * rect.height;
      }
      uvs[vi++].y += w;
    }
  }

	private void CalculateUVs(Vector3[] vertices, Vector2[] uvs, int barIndex)
	{
	  int i = 0;

	  // Each block takes its texture rect from GetUVs with its own block index.
	  Rect uv = GetUVs(barIndex, 0);
	  int startVertex = (_numVertices / numBars) * barIndex;

	  // to avoid bleeding between sprites
	  float k = (bleedCompensationX / textureSize.x) * uv.width;
	  float l = uv.width - k;
	  // When flipped, both caps sample the full texture and the right one is mirrored (k, l, l,
	  // k); otherwise each cap samples one half and the middle columns meet on the centre line.
	  if (flipX && hor)
	  {
	    CalculateColumnUVs(vertices, uvs, i++, k, startVertex, uv);
	    CalculateColumnUVs(vertices, uvs, i++, l, startVertex, uv);
	    CalculateColumnUVs(vertices, uvs, i++, l, startVertex, uv);
	    CalculateColumnUVs(vertices, uvs, i++, k, startVertex, uv);
	  }
	  else
	  {
	    CalculateColumnUVs(vertices, uvs, i++, k, startVertex, uv);
	    if (hor)
	    {
	      CalculateColumnUVs(vertices, uvs, i++, 0.5f * uv.width, startVertex, uv);
	      CalculateColumnUVs(vertices, uvs, i++, 0.5f * uv.width, startVertex, uv);
	    }
	    CalculateColumnUVs(vertices, uvs, i++, l, startVertex, uv);
	  }
	}

  private void CalculateTriangles(int[] triangles, int barIndex)
  {
    // i0 and j0 are this block's first triangle index and first vertex. A 4×2 block has 6
    // triangles (18 indices) and 8 vertices, so block 1 starts at index 18 and vertex 8.
    int i0 = _numTriangles * 3 / numBars * barIndex;
    int j0 = _numVertices / numBars * barIndex;
    
    for (int i = 0; i < _numCols - 1; i++)
    {
      for (int j = 0; j < _numRows - 1; j++)
      {
        // k - pos in triangle vertices array
        int k = (i * (_numRows - 1) + j) * 2 * 3 + i0;

        // l - pos in mesh vertices array
        int l = i * _numRows + j + j0;

        triangles[k] = l;
        triangles[k + 1] = l + 1;
        triangles[k + 2] = l + _numRows;

        triangles[k + 3] = l + _numRows;
        triangles[k + 4] = l + 1;
        triangles[k + 5] = l + _numRows + 1;
      }
    }
  }
  
  protected override void GetMeshParams()
  {
    base.GetMeshParams();
    
    // The base counts cover one block, and every block is the same grid, so the totals scale by
    // the block count.
    _numVertices *= numBars;
    _numTriangles *= numBars;
  }
}
