/*
 * Shows a fraction by shrinking a CompositeFrame on the same object. Awake runs the frame's layout
 * and records its width as the full width. The Value setter clamps the fraction, resizes the
 * frame, and shifts this transform so the left edge stays in place. It then re-lays out the sides
 * and center so the bar still works when it is narrower than its end caps.
 */
using UnityEngine;

public class CompositeProgressBar : MonoBehaviour {
    private CompositeFrame _frame;
    private float _maxWidth;
    private Transform _transform;

    void Awake() {
        _frame = GetComponent<CompositeFrame>();
        _frame.UpdateSizesAndPositions();
        _transform = transform;
        _maxWidth = _frame.width;
    }

    void Update() {}

    public void SetWidth(float width) {
        _maxWidth = width;
    }

    public float width {
        get {
            return _frame.width;
        }
    }

    public float maxWidth {
        get {
            return _maxWidth;
        }
    }

    public void SetProgress(float value, float valueMax) {
        // A zero maximum shows the bar full.
        Value = valueMax == 0 ? 1 : value / valueMax;
    }
    
    public float Value {
        get {
            return width / maxWidth;
        }
        set {
            value = Mathf.Clamp(value, 0, 1);
            if(value != width / maxWidth) {
                Vector3 v = _transform.localPosition;
                // Keeps the left edge at -maxWidth/2; for value 0.5 and maxWidth 200, x = -50 and
                // width 100, so the edge stays at -100.
                v.x = -_maxWidth/2 + value*_maxWidth/2;
                _transform.localPosition = v;
                
                _frame.SetWidth(_maxWidth*value);
                // Runs after the frame's own layout. It caps each side at half the width and keeps
                // the center at least 0; at width 30 with 20-wide sides, each side becomes 15 and
                // the center 0.
                UpdateSizesAndPositions();
            }
        }
    }
    
    public void UpdateSizesAndPositions() {
        float ltHeight = _frame.leftTop.height;
        float lbHeight = _frame.leftBottom.height;
        float rtHeight = _frame.rightTop.height;
        float rbHeight = _frame.rightBottom.height;

        float tHeight = _frame.top.height;
        float bHeight = _frame.bottom.height;

        _frame.left.SetSize(Mathf.Min(width/2f, _frame.left.width), _frame.height - ltHeight - lbHeight);
        _frame.left.SetPosition(-width/2 + _frame.left.width/2, (lbHeight-ltHeight)/2, 0);
        float lWidth = _frame.left.width;

        _frame.right.SetSize(Mathf.Min(width/2f, _frame.right.width), _frame.height - rtHeight - rbHeight);
        _frame.right.SetPosition(width/2 - _frame.right.width/2, (rbHeight-rtHeight)/2, 0);
        float rWidth = _frame.right.width;

        _frame.center.SetSize(Mathf.Max(0, width - lWidth - rWidth), _frame.height - tHeight - bHeight);
        _frame.center.SetPosition((lWidth-rWidth)/2, (bHeight-tHeight)/2, 0);
    }
}
