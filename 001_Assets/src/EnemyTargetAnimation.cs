/*
 * Drives the aiming marker over an enemy. Two child renderers, TargetIn and TargetOut, share one
 * color chosen from the label text and play fade-in, idle and fade-out clips. PlayFadeIn picks the
 * color and starts DelayStart. For a good target the marker appears at once; otherwise it appears
 * after a random delay of 0 to maxBadDelay seconds. An animation event at the end of the fade-in
 * clip calls SetIdleTargetAnimation, which starts the idle clip matching the target kind.
 */
using UnityEngine;
using System.Collections;

public class EnemyTargetAnimation : MonoBehaviour
{
	public SpriteText aiming;
    public SpriteText aimingShadow;

    private Animation _anim;

    private Material _materialIn;
    private Material _materialOut;

    private Transform _targetIn;
    private Transform _targetOut;

    private bool _goodTarget = false;

	/// <summary>
	/// Upper bound, in seconds, of the random delay before a non-good target marker appears.
	/// </summary>
	public float maxBadDelay = 1f;
	
    private Color _goodTargetColor;
    private Color _badTargetColor;
    private Color _neutralTargetColor;

    /// <summary>
    /// Write-only; sets the _Color property on both child materials.
    /// </summary>
    public Color color
    {
        set
        {
            _materialIn.SetColor("_Color", value);
            _materialOut.SetColor("_Color", value);
        }
    }

    private void Awake()
    {
        _goodTarget = false;

        _anim = GetComponent<Animation>();
        // Awake needs child objects named TargetIn and TargetOut with renderers.
        _targetIn = transform.FindChild("TargetIn");
        _materialIn = _targetIn.renderer.material;

        _targetOut = transform.FindChild("TargetOut");
        _materialOut = _targetOut.renderer.material;

        // Without a GameManager, the three target colors keep their default value.
        if (GameManager.instance)
        {
            _goodTargetColor = GameManager.instance.consts.goodTargetColor;
            _badTargetColor = GameManager.instance.consts.badTargetColor;
            _neutralTargetColor = GameManager.instance.consts.neutralTargetColor;
        }
    }

    /// <summary>
    /// Invoked by the animation event that DelayStart adds at the end of the fade-in clip.
    /// </summary>
    private void SetIdleTargetAnimation(AnimationEvent animEvent)
    {
        string nameAnim = _goodTarget ? "TargetIdle" : "TargetIdleBasic";

        _anim.clip = _anim.GetClip(nameAnim);
        StartCoroutine(AnimationExtensions.Play(_anim, _anim.clip.name));
    }

    private IEnumerator DelayStart(bool immediate)
    {
        _targetIn.renderer.enabled = false;
        _targetOut.renderer.enabled = false;

        _anim.clip = _anim.GetClip("TargetFadeIn");
        AnimationEvent _event = new AnimationEvent();
        _event.functionName = "SetIdleTargetAnimation";
        // The event time equals the clip length, so the idle clip starts when the fade-in
        // finishes.
        _event.time = _anim.clip.length;
        _anim.clip.AddEvent(_event);

        // A good target skips the delay and shows at once.
        if (immediate == true)
        {
            _targetIn.renderer.enabled = true;
            _targetOut.renderer.enabled = true;
            StartCoroutine(AnimationExtensions.Play(_anim, _anim.clip.name));
            yield break;
        }

        // The loop runs only once: one random wait, then yield break.
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(0f, maxBadDelay));

            // The object may have been deactivated during the wait; in that case the marker stays
            // hidden and nothing plays.
            if (gameObject.active == true)
            {
                _targetIn.renderer.enabled = true;
                _targetOut.renderer.enabled = true;
                StartCoroutine(AnimationExtensions.Play(_anim, _anim.clip.name));
            }

            yield break;
        }
    }

    public void PlayFadeOut(bool self)
    {
        if (self == true)
            _anim.clip = _anim.GetClip("TargetSelect");
        else        
            _anim.clip = _anim.GetClip("TargetFadeOut");

        if (this.gameObject.active == true)
            StartCoroutine(AnimationExtensions.Play(_anim, _anim.clip.name));
    }

    public void PlayFadeIn(string text)
    {
        // Classifies the label by exact comparison with the localized good and bad target strings;
        // any other text counts as neutral.
        _goodTarget = (text ==  Zenmetor.Localization.Strings.GetString("IDS_TEXTS_GOOD_TARGET"));
        bool badTarget = (text ==  Zenmetor.Localization.Strings.GetString("IDS_TEXTS_BAD_TARGET"));
        color = _goodTarget ? _goodTargetColor : badTarget ? _badTargetColor : _neutralTargetColor;
        gameObject.SetActiveRecursively(true);

        // The coroutine is started only when the object is active.
        if (this.gameObject.active == true)
            StartCoroutine(DelayStart(_goodTarget));
    }
}
