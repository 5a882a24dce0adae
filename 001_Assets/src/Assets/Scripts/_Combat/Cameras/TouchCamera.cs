/*
 * On each tap the UI manager reports, casts a ray from the touch point and sends the player AI
 * running to every hit point.
 */
using UnityEngine;

public class TouchCamera : MonoBehaviour {
	public GangsterAISimple playerAI;
	
	private UIManager _uiManager;

	void Start() {
		_uiManager = (UIManager)FindObjectOfType(typeof(UIManager));
	}

	void Update() {
		int tapCount = InputUniversal.TapUp(_uiManager);
		
		if (tapCount != -1) {
			Ray ray = camera.ScreenPointToRay(InputUniversal.Position());
			RaycastHit[] hits = Physics.RaycastAll(ray);
			foreach(RaycastHit hit in hits) {
				playerAI.RunToTarget(hit.point);
			}
		}
	}
}
