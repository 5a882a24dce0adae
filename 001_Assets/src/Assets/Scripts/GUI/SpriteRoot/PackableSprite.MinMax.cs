using UnityEngine;

public partial class PackableSprite {
    void GetMinMax(Vector3[] vertices, out Vector3 min, out Vector3 max) {
        min = vertices.Length > 0 ? vertices[0] : Vector3.zero;
        max = min;
        foreach (Vector3 vertex in vertices) {
            min = Vector3.Min(min, vertex);
            max = Vector3.Max(max, vertex);
        }
    }
}
