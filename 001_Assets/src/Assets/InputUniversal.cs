/*
 * Static touch helpers. Pressed is true only while the first touch is moving, and Position reads
 * that touch, so it needs at least one touch. TapDown and TapUp return the finger id of the first
 * touch that began or ended this frame, or -1 when none did or when the UI manager reports a
 * pointer over UI.
 */
using UnityEngine;

public class InputUniversal {
    
    public static bool Pressed() {
        if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved) {
            return true;
        }
        return false;
    }
    
    public static Vector3 Position() {
        return Input.GetTouch(0).position;
    }
    
    public static int TapDown(UIManager uiManager) {
        foreach (Touch touch in Input.touches) {
            if (touch.phase == TouchPhase.Began) {
                if (uiManager && uiManager.DidAnyPointerHitUI()) {
                    return -1;
                }
                return touch.fingerId;
            }
        }
        return -1;
    }
    
    public static int TapUp(UIManager uiManager) {
        foreach (Touch touch in Input.touches) {
            if (touch.phase == TouchPhase.Ended) {
                if (uiManager && uiManager.DidAnyPointerHitUI()) {
                    return -1;
                }
                return touch.fingerId;
            }
        }
        return -1;
    }
}
