/*
 * Fills a sprite mesh by keeping fixed borders and repeating the texture's centre piece as whole
 * tiles between them, instead of stretching it. GetMeshParams works out how many tiles fit on each
 * stretched axis and resizes them to fill the span exactly. The Calculate methods then lay out
 * columns and rows in which each inner tile seam has two vertices at the same position, so the UVs
 * can jump back to the start of the centre piece. CalculateTriangles skips the zero-width cells
 * between those pairs.
 */
using UnityEngine;

[AddComponentMenu("Controls Library/Tiled Sprite")]
public class TiledSprite : ExtendableSprite
{

  // extend.
  public Vector2 leftTopBorder;
  public Vector2 rightBottomBorder;

  // additional params
  protected int _nTilesHor;
  protected int _nTilesVer;
  /// <summary>
  /// _tileSize ends up as the fitted tile size in unscaled units, and _tileUVSize as the centre
  /// piece's fraction of the texture.
  /// </summary>
  protected Vector2 _tileSize;  
  protected Vector2 _tileUVSize;
  protected int _numCols;
  protected int _numRows;
  
  // MB: Creates column (3 vertices)
  private void CalculateColumnVertices(Vector3[] vertices, int i, float x)
  {
    int vi = i * _numRows;
    for (int j = 0; j < _numRows; j++)
    {
      vertices[vi + j].x = x;
    }
    float v = 0.0f;
    vertices[vi++].y = v;
    // Rows are the bottom, the bottom border, a duplicated row at each tile seam, the top border
    // and the top; with no vertical tiles only the bottom and top remain. Seam rows are clamped
    // below the top border.
    if (_nTilesVer > 0)
    {
      float yUp = leftTopBorder.y * uiScale;
      float yDown = rightBottomBorder.y * uiScale;
      float dy = _tileSize.y * uiScale;

      v = Mathf.Clamp(yDown, 0, height * 0.5f);
      vertices[vi++].y = v;
      for (int j = 0; j < _nTilesVer-1; j++)
      {
        v = Mathf.Clamp(v + dy, 0, height - yUp);
        vertices[vi++].y = v;
  
        vertices[vi++].y = v;
      }
      v = height - Mathf.Clamp(yUp, 0, height * 0.5f);
      vertices[vi++].y = v;
    }
    // always use

    vertices[vi++].y = height;
  }
  
  // MB: Called automaticaly to calculate vertices
  protected override void CalculateVertices(Vector3[] vertices)
  { 
    int i = 0;
    float v = 0.0f;
    CalculateColumnVertices(vertices, i++, v);
    if (_nTilesHor > 0)
    {
      float xLeft = leftTopBorder.x * uiScale;
      float _xRight = rightBottomBorder.x * uiScale;
      float dx = _tileSize.x * uiScale;

      v = xLeft;
      CalculateColumnVertices(vertices, i++, v);
      // Each seam adds two columns at the same x: one ends the previous tile and one starts the
      // next.
      for (int j = 0; j < _nTilesHor-1; j++)
      {
        v += dx;
        CalculateColumnVertices(vertices, i++, v);

        CalculateColumnVertices(vertices, i++, v);
      }
      v = width - _xRight;
      CalculateColumnVertices(vertices, i++, v);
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
    // The bottom row keeps _uvs.y; adding 0 only moves vi on.
    uvs[vi++].y += 0;
    if (_nTilesVer > 0)
    {
      float yDown = rightBottomBorder.y / textureSize.y * _uvs.height;
      float dVy = _tileUVSize.y * _uvs.height;
      
      uvs[vi++].y += yDown;
      // Each tile runs in UV from yDown to yDown + dVy, so a seam pair holds the end of one tile
      // and then the start of the next.
      for (int j = 0; j < _nTilesVer-1; j++)
      {
        uvs[vi++].y += yDown + dVy;
        uvs[vi++].y += yDown;
      }
      uvs[vi++].y += yDown + dVy;
    }
    uvs[vi++].y += _uvs.height;
  }

  // MB: Called automaticaly to calculate texture UVs
  protected override void CalculateUVs(Vector3[] vertices, Vector2[] uvs)
  {
    int i = 0;
    
    float v = 0.0f;
    CalculateColumnUVs(vertices, uvs, i++, v);
    if (_nTilesHor > 0)
    {
      float uLeft = leftTopBorder.x / textureSize.x * _uvs.width;
      float uRight = _tileUVSize.x * _uvs.width;

      CalculateColumnUVs(vertices, uvs, i++, uLeft);
      for (int j = 0; j < _nTilesHor-1; j++)
      {
        CalculateColumnUVs(vertices, uvs, i++, uLeft + uRight);
        CalculateColumnUVs(vertices, uvs, i++, uLeft);
      }
      CalculateColumnUVs(vertices, uvs, i++, uLeft + uRight);
    }
    CalculateColumnUVs(vertices, uvs, i++, _uvs.width);
  }
  
  // MB: Called automaticaly to calculate triangles
  protected override void CalculateTriangles(int[] triangles)
  {
    int ti = 0;
    for (int i = 0; i < _numCols-1; i++)
    {
      // Cell i spans columns i and i + 1. Even inner cells lie between a seam's duplicate columns
      // and have no width, so only the two border cells and the odd tile cells get triangles. ti
      // packs the kept cells densely, matching the count from GetMeshParams.
      if (i % 2 == 1 || i == 0 || i == _numCols - 2)
      {
        for (int j = 0; j < _numRows-1; j++)
        {
          if (j % 2 == 1 || j == 0 || j == _numRows - 2)
          {
            // k - pos in triangle vertices array
            int k = ti*3;

            // l - pos in mesh vertices array
            int l = i * _numRows + j;

            triangles[k] = l;
            triangles[k + 1] = l + 1;
            triangles[k + 2] = l + _numRows;
            ti++;

            triangles[k + 3] = l + _numRows;
            triangles[k + 4] = l + 1;
            triangles[k + 5] = l + _numRows + 1;
            ti++;
          }
        }
      }
    }
  }
  
  // MB: Getting layout
  protected override void GetMeshParams()
  {
    _tileSize = textureSize - (leftTopBorder + rightBottomBorder);

    Vector2 borderSum = leftTopBorder + rightBottomBorder;
    Vector2 rectSize = new Vector2(width / uiScale, height / uiScale) - borderSum;

    // Computed from the centre piece's texel size before it is resized below, so the UVs cover
    // exactly that piece.
    _tileUVSize.x = _tileSize.x / textureSize.x;
    _tileUVSize.y = _tileSize.y / textureSize.y;

    // Tiles are counted only when the centre piece is non-empty, smaller than the span and the
    // axis stretches, and rounding picks the nearest whole count. Example: texture 64 wide,
    // borders 16 and 16, width 200, uiScale 1 give a piece of 32 and a span of 168; 5.25 rounds to
    // 5 tiles of 33.6.
    _nTilesHor = _tileSize.x > 0 && _tileSize.x < rectSize.x && hor ?
      Mathf.RoundToInt(rectSize.x / _tileSize.x) : 0;
    _nTilesVer = _tileSize.y > 0 && _tileSize.y < rectSize.y && ver ?
      Mathf.RoundToInt(rectSize.y / _tileSize.y) : 0;

    _tileSize.x = _nTilesHor > 0 ? rectSize.x / _nTilesHor : textureSize.x;
    _tileSize.y = _nTilesVer > 0 ? rectSize.y / _nTilesVer : textureSize.y;

    // Each tile adds two columns or rows, and the borders add two more. Five tiles across and none
    // up give 12 columns, 2 rows and 24 vertices.
    _numVertices = 4 * (1 + _nTilesHor) * (1 + _nTilesVer);

    // Cells that get triangles: border, tiles and border on a tiled axis, or one cell otherwise.
    // Five by one gives 7 cells and 14 triangles.
    int numHor = _nTilesHor > 0 ? 2 + _nTilesHor : 1;
    int numVer = _nTilesVer > 0 ? 2 + _nTilesVer : 1;

    _numTriangles = 2 * numHor * numVer;
    
    _numCols = 2 * (1 + _nTilesHor);
    _numRows = 2 * (1 + _nTilesVer); 
  }
}
