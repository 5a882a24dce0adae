/*
 * Each frame, places this object on the UI camera at the screen spot where its parent appears to
 * the map camera, with depth fixed at the UI camera's local z plus 1800. Both cameras are found by
 * name in Start.
 */
using UnityEngine;

public class UIPositionUpdater : MonoBehaviour {
	private Camera _camUI;
	private Camera _camMap;
	void Start (){
		GameObject camMap = GameObject.Find("MapCamera");
		GameObject camUI = GameObject.Find("UICamera");
		
		if(camMap != null && camUI != null){
			_camUI = camUI.GetComponent<Camera>();
			_camMap = camMap.GetComponent<Camera>();
		}
	}
	
	void Update (){
		Vector3 pos = _camMap.WorldToViewportPoint(transform.parent.position);
		Vector3 uiPos = _camUI.ViewportToWorldPoint(pos);
		uiPos.z = _camUI.transform.localPosition.z + 1800;
		transform.position = uiPos;
	}
}
