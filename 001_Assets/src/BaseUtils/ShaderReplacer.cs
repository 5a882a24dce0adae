/*
 * Swaps the renderer's material shader on Awake, then removes this component.
 */
using UnityEngine;

public class ShaderReplacer : MonoBehaviour
{
	public Shader shader;

	private void Awake()
	{
		renderer.material.shader = shader;
		Destroy(this);
	}
}
