/*
 * Edit-mode component that requires a BorderFrame on the same object and holds corner, edge and
 * center sprite slots plus an orientation.
 */
using UnityEngine;

[ExecuteInEditMode, RequireComponent(typeof(BorderFrame))]
public class BorderFrameHelper : MonoBehaviour {
    public enum ORIENTATION {
        HORIZONTAL,
        VERTICAL,
        BOTH
    }
    
    public SpriteRoot corner;
    public SpriteRoot edge;
    public SpriteRoot center;
    public ORIENTATION orientation = ORIENTATION.BOTH;

    private BorderFrame _paver;
    /// <summary>
    /// Looks up the BorderFrame on first use and caches it.
    /// </summary>
    private BorderFrame GetPaver() {
        if(_paver == null)
            _paver = transform.GetComponent<BorderFrame>();
        return _paver;
    }
    
    private void Update() {}

}
