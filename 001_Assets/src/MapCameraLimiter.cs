/*
 * Declares two private constants: a line length of 30 and a sphere radius of 1.
 */
using UnityEngine;

public class MapCameraLimiter : MonoBehaviour {

	private const float LINE_LENGTH = 30.0f;
	private const float SPHERE_RADIUS = 1.0f;
}
