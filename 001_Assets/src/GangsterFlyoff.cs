/*
 * Shows floating text popups one at a time on a SpriteText. OnShowFlowout keeps one pending entry
 * per type, adding numbers together when a crit, damage or health entry is already pending. Update
 * takes one pending entry when nothing is showing, formats it, plays its clip, and counts down the
 * clip length. During the last fadeDelay seconds it fades the text's alpha.
 */
using System.Collections.Generic;

using UnityEngine;

class Flowout
{
    public string text = null;
    public Color color;
}

public class GangsterFlyoff : MonoBehaviour
{
    private SpriteText _spriteText;
    /// <summary>
    /// Seconds left for the popup now shown; zero or below means nothing is showing.
    /// </summary>
    private float _timeTillHide = 0;

    public float fadeDelay = .5f;

    /// <summary>
    /// Pending popups keyed by type, so at most one waits per type.
    /// </summary>
    private Dictionary<string, Flowout> _strings = new Dictionary<string, Flowout>();
    
    public void Awake()
    {
        _spriteText = GetComponent<SpriteText>();
        _spriteText.Text = string.Empty;
    }

    /// <summary>
    /// Example: damage "12" is pending and damage "5" arrives, so the pending text becomes "17".
    /// These three types must carry integer text or int.Parse throws. For other types already
    /// pending, the new text is dropped.
    /// </summary>
    public void OnShowFlowout(string text, Color color, string type)
    {
        Flowout flowout = new Flowout();
        flowout.color = color;
        flowout.text = text;

        if (_strings.ContainsKey(type))
        {
            if (type == "crit" || type == "damage" || type == "health")
                _strings[type].text = (int.Parse(_strings[type].text) + int.Parse(text)).ToString();
        }
        else
        {
            _strings.Add(type, flowout);
        }
    }

    public void Update()
    {
        if (_strings.Count > 0 && _timeTillHide <= 0)
        {
            // Which pending type is shown first depends on dictionary enumeration order, not on
            // arrival order.
            foreach (KeyValuePair<string, Flowout> pair in _strings)
            {
                // Formating
                if (pair.Key == "crit")
                    pair.Value.text = Zenmetor.Localization.Strings.GetString("IDS_TEXTS_CRIT") + "\n" + pair.Value.text;

                // Formatting is applied only at display time, so the sums in OnShowFlowout still
                // work on plain numbers. Example: health "30" is shown as "+30".
                if (pair.Key == "health")
                    pair.Value.text = "+" + pair.Value.text;

                _spriteText.Text = pair.Value.text;
                _spriteText.SetColor(pair.Value.color);

                string animName = pair.Key == "crit" ? "AnimCritFlyOff" : "AnimDamageFlyOff";

                animation.clip = animation.GetClip(animName);
                animation.Play(animName);

                // The countdown runs for the length of the chosen clip.
                _timeTillHide = animation.clip.length;

                // The entry is removed and the loop breaks at once, so the changed dictionary is
                // never enumerated again.
                _strings.Remove(pair.Key);
                break; // show only one flowout at once
            }
        }

        if (_timeTillHide > 0)
        {
            _timeTillHide -= Time.deltaTime;

            if (_timeTillHide < fadeDelay)
            {
                // Alpha falls linearly. Example: with fadeDelay 0.5 and 0.25 seconds left, alpha
                // is 0.5.
                _spriteText.color.a = _timeTillHide / fadeDelay;
                _spriteText.SetColor(_spriteText.color);
            }

            // Blanks the text when time runs out; a later Update can then show the next pending
            // entry.
            if (_timeTillHide <= 0)
                _spriteText.Text = string.Empty;
        }
    }

    /// <summary>
    /// Drops all pending popups and blanks the text.
    /// </summary>
    public void Clear()
    {
        _spriteText.Text = string.Empty;

        _strings.Clear();
    }
}
