using UnityEngine;

public class RGSpriteBase : MonoBehaviour
{
	public float width;
	public float height;
}
