/*
 * Draws one pooled shot ray built from a "Line" child and an optional "Bullet" child. Show places
 * the ray at the start point and aims it at a jittered end point. For an animated shot, LateUpdate
 * moves the head from start to end during the first headPartOfDelay share of totalDelay. It then
 * swaps the bullet for its particles, fades the line's alpha to zero and hides the ray.
 * RaysStore.raysCounter counts the rays whose line is active.
 */
using UnityEngine;
using System;

[AddComponentMenu("Combat/GangsterRay")]
public class GangsterRay : MonoBehaviour {
    private GameObject _line;
    private MeshRenderer[] _lineRenderers;

    private GameObject _bullet;
    private MeshRenderer[] _bulletRenderers;
    private ParticleSystem _bulletparticles;

    private Vector3 _scale;
    private Vector3 _direction;
    private float _timeTillHide;
    private Vector3 _position1;
    private Vector3 _position2;
    
    /// <summary>
    /// Current head position of the ray.
    /// </summary>
    private Vector3 _position3; // Temp position
    private Transform _transform;
    private Transform _lineTransform;
    private Transform _bulletTransform;

    private bool _animated;

    public Color futureColor = Color.cyan;
    /// <summary>
    /// Shader colour property that both SetColor and SetAlpha write.
    /// </summary>
    public string colorProprertyName = "_TintColor";
    public float totalDelay = 1;

    public float headPartOfDelay = 0.25f;

    public float tailAlpha = 0.4f;
    public float rangeRadius = 0.1f;

    /// <summary>
    /// RaysPlayer reads this and shows the ray again once it reaches zero or less.
    /// </summary>
    public float TimeTillHide {
        get { return _timeTillHide; }
    }

    public void Show(Vector3 position1, Vector3 position2, bool animated) {
        // The counter rises only on an inactive-to-active change, and Hide lowers it only when the
        // line is active, so repeated calls do not double count.
        if (!_line.active) {
            RaysStore.raysCounter++;
        }

        _timeTillHide = totalDelay;

        _animated = animated;

        _position1 = position1;
        Quaternion q = Quaternion.AngleAxis(90, Vector3.up);
        Vector3 temp = q * (position2 - position1);
        temp.Normalize();
        // Jitter: the end point moves up or down and sideways by up to rangeRadius each. The
        // sideways direction is the shot direction turned 90 degrees about the up axis.
        _position2 = position2 + Vector3.up * UnityEngine.Random.Range(-rangeRadius, rangeRadius) + temp * UnityEngine.Random.Range(-rangeRadius, rangeRadius);

		_line.SetActiveRecursively(true);
        if (_bullet) {
            _bullet.SetActiveRecursively(true);
        }

        SetAlpha(tailAlpha);

        _transform.position = _position1;
        _transform.LookAt(_position2);

        // Running LateUpdate at once places an animated head at its start this frame. A
        // non-animated ray skips it and is drawn at full length instead.
        LateUpdate();
        if (!_animated) {
            UpdatePositions(_position2);
        }
    }

    public void SetColor(Color color) {
        foreach (MeshRenderer renderer in _lineRenderers) {
            renderer.material.SetColor(colorProprertyName, color);
        }

        if (_bullet) {
            foreach (MeshRenderer renderer in _bulletRenderers) {
                renderer.material.SetColor(colorProprertyName, color);
            }
        }
    }

    void SetAlpha(float alpha) {
        foreach (MeshRenderer renderer in _lineRenderers) {
            Color color = renderer.material.GetColor(colorProprertyName);
            color.a = alpha;
            renderer.material.SetColor(colorProprertyName, color);
        }
    }

    public void Hide() {
        if (_line.active) {
            RaysStore.raysCounter--;
        }

        _line.SetActiveRecursively(false);
        if (_bullet) {
            _bullet.SetActiveRecursively(false);
        }
        // A collapsed scale makes the next Show begin from zero length.
        _lineTransform.localScale = Vector3.zero;
    }

    void Awake() {
        _transform     = transform;
        _line          = _transform.Find("Line").gameObject;
        _lineTransform = _line.transform;
        _lineRenderers = _lineTransform.GetComponentsInChildren<MeshRenderer>();
        if (_transform.Find("Bullet")) {
            _bullet          = _transform.Find("Bullet").gameObject;
            _bulletTransform = _bullet.transform;
            _bulletRenderers = _bulletTransform.GetComponentsInChildren<MeshRenderer>();
            _bulletparticles = _bulletTransform.GetComponentInChildren<ParticleSystem>();
        }
		
        _scale         = _lineTransform.localScale;
        SetColor(futureColor);
        // Hide, called next, decrements only if Line starts active, so this increment keeps the
        // counter balanced in that case.
        RaysStore.raysCounter++;
        Hide();
    }
    
    /// <summary>
    /// The line's local z scale becomes the start-to-head distance while the other axes keep the
    /// scale read in Awake, and the bullet sits at the head.
    /// </summary>
    void UpdatePositions(Vector3 targetPosition) {
        _position3 = targetPosition;
        _direction = _position1 - _position3;
        _scale.z   = _direction.magnitude;
        _lineTransform.localScale   = _scale;
        
        if (_bullet) {
            _bulletTransform.position   = _position3;
        }
    }
	
	void LateUpdate () {
        if (!_animated) {
            return;
        }
        if (_timeTillHide > 0) {
            if (_timeTillHide >= totalDelay * (1 - headPartOfDelay)) {
                // Worked example with totalDelay 1 and headPartOfDelay 0.25: the head phase lasts
                // while the timer is at least 0.75. k runs from 1 to 0, so the head moves from
                // _position1 to _position2.
                float k = (_timeTillHide - totalDelay * (1 - headPartOfDelay)) / (headPartOfDelay * totalDelay);
                UpdatePositions(k * _position1 + (1 - k) * _position2);
            } else {
                if (_bullet && _bullet.active) {
                    _bullet.SetActiveRecursively(false);
                    if (_bulletparticles) {
                        _bulletparticles.gameObject.SetActiveRecursively(true);
                    }
                }
                // The tail fades linearly: a timer of 0.75 gives tailAlpha, 0.375 gives half of
                // it, and 0 gives zero.
                SetAlpha(_timeTillHide / ((1 - headPartOfDelay) * totalDelay) * tailAlpha);
            }
            if (_animated) {
                _timeTillHide -= Time.deltaTime;
            }
			if (_timeTillHide < 0) {
                Hide();
            }
		}
	}
}
