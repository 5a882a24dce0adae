/*
 * Builds a stretchable sprite mesh as a grid of columns and rows, with fixed-size caps at each
 * stretched edge and a middle that stretches. GetMeshParams sets the grid size and the counts. The
 * Calculate methods fill the vertex, UV and triangle arrays, storing vertex (column i, row j) at i
 * * _numRows + j. Without flipping, each cap shows half the texture and the middle repeats its
 * centre line; with flipping, each cap shows the full texture and the far one is mirrored.
 */
using UnityEngine;

[AddComponentMenu("Controls Library/Sliced Sprite")]
public class SlicedSprite : ExtendableSprite
{
  // flip-mode.
  public bool flipX = false;
  public bool flipY = false;

  // additional params
  protected int _numCols;
  /// <summary>
  /// 4 on an axis that stretches and 2 otherwise; GetMeshParams sets them and the Calculate methods
  /// index by them.
  /// </summary>
  protected int _numRows;
  
  // MB: Creates column (3 vertices)
  private void CalculateColumnVertices(Vector3[] vertices, int i, float x)
  {
    // vi is this column's first vertex; its rows are the bottom, two inner cap rows when
    // stretching vertically, and the top.
    int vi = i * _numRows;
    for (int j = 0; j < _numRows; j++)
    {
      vertices[vi + j].x = x;
    }
    vertices[vi++].y = 0.0f;
    if (ver)
    {
    float offset = textureSize.y - 2 * bleedCompensationY;
      if (!flipY) offset *= 0.5f;
      // Clamping to half the height keeps the two caps from crossing on short sprites.
      float d = Mathf.Clamp(offset * uiScale, 0, height * 0.5f);
      vertices[vi++].y = d;
      vertices[vi++].y = height - d;
    }
    // always use
    vertices[vi++].y = height;
  }
  
  // MB: Called automaticaly to calculate vertices
  protected override void CalculateVertices(Vector3[] vertices)
  {
    int i = 0;
    CalculateColumnVertices(vertices, i++, 0.0f);
    if (hor)
    {
      float offset = textureSize.x - 2 * bleedCompensationX;
      if (!flipX) offset *= 0.5f;
      // Example: width 100, texture 32 wide, bleed 1, uiScale 2, no flip. The offset of 15 scales
      // to 30, giving columns at 0, 30, 70 and 100.
      float left = Mathf.Clamp(offset * uiScale, 0, width * 0.5f);
      CalculateColumnVertices(vertices, i++, left);
      CalculateColumnVertices(vertices, i++, width - left);
    }
    // always use
    CalculateColumnVertices(vertices, i++, width);
  }
  
  // MB: Creates column (3 vertices)
  private void CalculateColumnUVs(Vector3[] vertices, Vector2[] uvs, int i, float x)
  {
    int vi = i * _numRows;
    for (int j = 0; j < _numRows; j++)
    {
      uvs[vi + j].x = _uvs.x + x;
      uvs[vi + j].y = _uvs.y;
    }

    // to avoid light bleeding between sprites
    float v = (bleedCompensationY / textureSize.y) * _uvs.height;
    float w = _uvs.height - v;
    // With texture height 32, bleed 1 and rect height 0.25, v is 0.0078125 and w is 0.2421875.
    // Flipped rows run w, v, v, w and mirror the upper cap. Unflipped inner rows both sample the
    // middle, so the stretched part repeats one line.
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
        uvs[vi++].y += 0.5f * _uvs.height;
        uvs[vi++].y += 0.5f * _uvs.height;
      }
      uvs[vi++].y += w;
    }
  }

  // MB: Called automaticaly to calculate texture UVs
  protected override void CalculateUVs(Vector3[] vertices, Vector2[] uvs)
  {
    int i = 0;
    
    // to avoid bleeding between sprites
    float k = (bleedCompensationX / textureSize.x) * _uvs.width;
    float l = _uvs.width - k;
    // Flipped columns use k, l, l, k so the right cap mirrors the left; otherwise both middle
    // columns share the centre u and only that line stretches.
    if (flipX && hor)
    {
      CalculateColumnUVs(vertices, uvs, i++, k);
      CalculateColumnUVs(vertices, uvs, i++, l);
      CalculateColumnUVs(vertices, uvs, i++, l);
      CalculateColumnUVs(vertices, uvs, i++, k);
    }
    else
    {
      CalculateColumnUVs(vertices, uvs, i++, k);
      if (hor)
      {
        CalculateColumnUVs(vertices, uvs, i++, 0.5f * _uvs.width);
        CalculateColumnUVs(vertices, uvs, i++, 0.5f * _uvs.width);
      }
      CalculateColumnUVs(vertices, uvs, i++, l);
    }
  }
  
  // MB: Called automaticaly to calculate triangles
  protected override void CalculateTriangles(int[] triangles)
  {
    for (int i = 0; i < _numCols - 1; i++)
    {
      for (int j = 0; j < _numRows - 1; j++)
      {
        // k - pos in triangle vertices array
        int k = (i * (_numRows - 1) + j) * 2 * 3;

        // l - pos in mesh vertices array
        int l = i * _numRows + j;

        // Each cell becomes two triangles, six indices from cell index × 6, sharing the diagonal
        // from l + 1 to l + _numRows.
        triangles[k] = l;
        triangles[k + 1] = l + 1;
        triangles[k + 2] = l + _numRows;

        triangles[k + 3] = l + _numRows;
        triangles[k + 4] = l + 1;
        triangles[k + 5] = l + _numRows + 1;
      }
    }
  }
  
  // MB: Getting control params
  protected override void GetMeshParams()
  {
    _numCols = hor ? 4 : 2;
    _numRows = ver ? 4 : 2;
    
    // With hor and ver following the stretching mode, a 2×2 grid gives 4 vertices and 2 triangles,
    // 4×2 gives 8 and 6, and 4×4 gives 16 and 18 from nine cells.
    if (stretching == STRETCHING_ORIENTATION.NONE)
    {
      _numVertices = 4;
      _numTriangles = 2;
    }
    else if (stretching == STRETCHING_ORIENTATION.BOTH)
    {
      _numVertices = 16;
      _numTriangles = 18;
    }
    else
    {
      _numVertices = 8;
      _numTriangles = 6;
    }
  }
}
