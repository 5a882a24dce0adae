/*
 * Builds a stretchable sprite whose caps come from explicit border sizes in texels instead of half
 * the texture. Vertex rows and columns sit at the scaled borders, and UVs at the borders'
 * fractions of the texture. The grid, counts and triangles come from SlicedSprite; flipX and flipY
 * are never read here.
 */
using UnityEngine;

[AddComponentMenu("Controls Library/Sliced Tensile Sprite")]
public class SlicedTensileSprite : SlicedSprite
{
  // extend.
  public Vector2 leftTopBorder;
  /// <summary>
  /// Border sizes in texels: x holds the left and right widths, leftTopBorder.y the top and
  /// rightBottomBorder.y the bottom.
  /// </summary>
  public Vector2 rightBottomBorder;

  // MB: Creates column (3 vertices)
  private void CalculateColumnVertices(Vector3[] vertices, int i, float x)
  {
    int vi = i * _numRows;
    for (int j = 0; j < _numRows; j++)
    {
      vertices[vi + j].x = x;
    }
    vertices[vi++].y = 0.0f;
    if (ver)
    {
      float sum = leftTopBorder.y + rightBottomBorder.y;
      // Each border is limited by its share of their sum, so both fit in the height; if both are
      // zero, each may take the full height. Example: top 10, bottom 30, height 20, no bleed,
      // uiScale 1 caps the bottom at 15 and the top at 5, giving rows at 0, 15, 15 and 20.
      float z1 = sum == 0 ? 1.0f : rightBottomBorder.y / sum;
      float z2 = sum == 0 ? 1.0f : leftTopBorder.y / sum;
      
      float _top = Mathf.Clamp(
          (rightBottomBorder.y - bleedCompensationY) * uiScale,
          0, height * z1);
      float _bottom = Mathf.Clamp(
          (leftTopBorder.y - bleedCompensationY) * uiScale,
          0, height * z2);
        
      vertices[vi++].y = _top;
      vertices[vi++].y = height - _bottom;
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
      float sum = leftTopBorder.x + rightBottomBorder.x;
      // Same sharing across the width; both borders lose the bleed margin before scaling.
      float z1 = sum == 0 ? 1.0f : leftTopBorder.x / sum;
      float z2 = sum == 0 ? 1.0f : rightBottomBorder.x / sum;
      
      float _left = Mathf.Clamp(
          (leftTopBorder.x - bleedCompensationX) * uiScale,
          0, width * z1);
      float _right = width - Mathf.Clamp(
          (rightBottomBorder.x - bleedCompensationX) * uiScale,
          0, width * z2);
      
      CalculateColumnVertices(vertices, i++, _left);
      CalculateColumnVertices(vertices, i++, _right);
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
    uvs[vi++].y += v;
    if (ver)
    {
      // Inner rows sample the texture at the borders' fractions, so the caps keep their texel
      // content while the middle stretches.
      uvs[vi++].y += (rightBottomBorder.y / textureSize.y) * _uvs.height;
      uvs[vi++].y += _uvs.height - (leftTopBorder.y / textureSize.y) * _uvs.height;
    }
    uvs[vi++].y += w;
  }

  // MB: Called automaticaly to calculate texture UVs
  protected override void CalculateUVs(Vector3[] vertices, Vector2[] uvs)
  {
    int i = 0;
    
    // to avoid bleeding between sprites
    float k = (bleedCompensationX / textureSize.x) * _uvs.width;
    float l = _uvs.width - k;
    CalculateColumnUVs(vertices, uvs, i++, k);
    if (hor)
    {
      // Inner columns sit at the left border and at the width less the right border, as fractions
      // of the rect; the outer columns keep the bleed inset.
      CalculateColumnUVs(vertices, uvs, i++, (leftTopBorder.x / textureSize.x) * _uvs.width);
      CalculateColumnUVs(vertices, uvs, i++, _uvs.width - (rightBottomBorder.x / textureSize.x) * _uvs.width);
    }
    CalculateColumnUVs(vertices, uvs, i++, l);
  }
}
