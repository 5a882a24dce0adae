/*
 * Rescales the depth of child UI objects when the screen aspect ratio changes, keeping the last
 * ratio seen in Aspect.
 */
using UnityEngine;


public class UICamera : MonoBehaviour {
	private Transform _transform;
	private GameObject[] elements;
	
	public float Aspect = 1.5f;
	
	void Start () {
		_transform = transform;
		
		elements = new GameObject[_transform.GetChildCount()];
		
		for(int i = 0; i < elements.Length; ++i){
			elements[i] = _transform.GetChild(i).gameObject;
		}
	}
	
	void Update () {
		if(Aspect != (float)Screen.width / (float)Screen.height){
			// Each child's z is multiplied by the new ratio over the old one, e.g. going from 1.5
			// to 1920x1080 (1.778) scales z by about 1.185. The children are cached once in Start.
			float needValue = (float)Screen.width / (float)Screen.height / Aspect;
			Vector3 curValue;
			
			for(int i = 0; i < elements.Length; ++i){
				curValue = elements[i].transform.position;
				curValue.z *= needValue;
				elements[i].transform.position = curValue;
			}
			Aspect = (float)Screen.width / (float)Screen.height;
		}
	}
}
