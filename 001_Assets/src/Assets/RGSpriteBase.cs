using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class RGSpriteBase : MonoBehaviour
{
    public float width;
    public float height;
}
