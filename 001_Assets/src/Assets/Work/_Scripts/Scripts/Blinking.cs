using UnityEngine;

public class Blinking : MonoBehaviour {
	
	public float speed=10;
	public Color color1;
	public Color color2;
	private Material _material;
	
	// Use this for initialization
	void Start () {
		if (renderer){
			_material = renderer.material;
		}
	}
	
	// Update is called once per frame
	void Update () {
		float phase = Time.realtimeSinceStartup*speed;
		// Maps the sine from -1..1 onto 0..1, so the color swings from color2 (alpha 0) to color1
		// (alpha 1).
		float alpha = (Mathf.Sin(phase) + 1)/2;
		if (_material){
			_material.SetColor("_Color", color1 * alpha + color2 * (1-alpha));
		}
	}
}
