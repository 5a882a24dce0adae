/*
 * Cross-fades the material colour between an even and an odd entry of colors, moving along the
 * array as time passes.
 */
using UnityEngine;

public class BlinkingSequence : MonoBehaviour {
	
	public float speed = 10;
	public Color[] colors;
	
	private Material _material;
	
	private int _index1, _index2;
	
	// Use this for initialization
	void Start () {
		_material = renderer.material;
	}
	
	// Update is called once per frame
	void Update () {
		if (colors.Length == 0) return;
		
		float phase = Time.realtimeSinceStartup * speed;
		
		// Each index steps only where its weight is zero (_index1 at sine -1, _index2 at sine +1),
		// so the switch never shows as a jump.
		_index1 = ((int)((phase + Mathf.PI/2)/Mathf.PI/2)*2)%colors.Length;
		_index2 = ((int)((phase - Mathf.PI/2)/Mathf.PI/2)*2 + 1)%colors.Length;
		
		float alpha = (Mathf.Sin(phase) + 1)/2;
		if (colors.Length > 0){
			_material.SetColor("_Color", colors[_index1] * alpha + colors[_index2] * (1-alpha));
		}		
	}
}
