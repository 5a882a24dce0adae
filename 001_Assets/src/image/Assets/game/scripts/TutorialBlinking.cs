/*
 * Makes a GameObject and its child renderers pulse between two colours, and can also play a
 * scaling clip. Create attaches the component and sets both colours. Start then switches each
 * renderer's material to a chosen shader, recording the old shader and colour in lists that share
 * the same index. Update writes a sine-blended colour every frame, and Stop puts back the recorded
 * shaders and colours.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialBlinking : MonoBehaviour
{
    public float speed = 10.0f;

    private Color _color1;
    private Color _color2;

    private Shader texturesShader;
    private Shader textShader;
    
    /// <summary>
    /// These lists run in parallel: index i of every list describes the same material, so
    /// AddMaterial must append to all of them together.
    /// </summary>
    private List<Material> _subMaterials = new List<Material>();
    private List<Color> _oldColors = new List<Color>();
    private List<Shader> _oldShaders = new List<Shader>();    
    
    private List<Color> _visibleColors = new List<Color>();
    private List<Shader> _visibleShaders = new List<Shader>();
    
    private List<bool> _inverted = new List<bool>();
    
    private void Start()
    {
		texturesShader = Shader.Find("Custom/SimpleIllumDouble");
		textShader = Shader.Find("Custom/SimpleTintBlend");
		
        Renderer[] renderers = (gameObject.GetComponentsInChildren<Renderer>());

		// Makes one pass past the end of the array so that the final pass uses this object's own
		// renderer; null renderers are skipped.
		for(int i = 0; i < renderers.Length + 1; ++i)
		{
			Renderer mesh = (i < renderers.Length) ? renderers[i] : renderer;
			
			if (mesh == null)
			    continue;

            Color visibleColor = Color.white;
            Shader visibleShader = texturesShader;
            bool inverted = false;

            if (mesh.gameObject.GetComponent<SpriteRoot>() != null)
            {
                // Sprite colours are divided by 1.5, so white becomes about 0.67 grey, and Update
                // multiplies its pulse colour by this value.
                visibleColor = (mesh.gameObject.GetComponent<SpriteRoot>().color) / 1.5f;
                visibleShader = texturesShader;
            }

            if (mesh.gameObject.GetComponent<PackableSprite>() != null)
            {
                visibleColor = (mesh.gameObject.GetComponent<PackableSprite>().SpriteColor) / 1.5f;
                visibleShader = texturesShader;
            }

			if (mesh.gameObject.GetComponent<SpriteText>() != null)
			{
				// Text pulses out of phase with the sprites. Its colour is doubled per channel and
				// capped at 1, so 0.3 becomes 0.6 and 0.7 becomes 1.
				inverted = true;

				visibleColor = mesh.gameObject.GetComponent<SpriteText>().Color;
				float a = 2.0f;
				visibleColor = new Color(Mathf.Min(visibleColor.r* a, 1.0f), 
										 Mathf.Min(visibleColor.g* a, 1.0f), 
										 Mathf.Min(visibleColor.b* a, 1.0f), 
										 Mathf.Min(visibleColor.a* a, 1.0f));

				visibleShader = textShader;
			}
			
			// Renderers with a SlicedProgressBar are left out of the material lists, so they do
			// not blink.
			if(mesh.gameObject.GetComponent<SlicedProgressBar>())
			{
				visibleColor = mesh.gameObject.GetComponent<SlicedProgressBar>().bars[0].color;
			}
			else
			{
				// Renderer.material gives this renderer its own material instance, so shader and
				// colour changes do not affect other objects that share the asset.
				AddMaterial(mesh.material, visibleColor, visibleShader, inverted);
			}
		}
        
        for (int i = 0; i < _subMaterials.Count; i++)
        {
            _subMaterials[i].shader = _visibleShaders[i];
            _subMaterials[i].SetColor("_Color", _color1);
        }
        
        // Calls Update once so the first blended colour appears in Start instead of waiting for
        // the next frame.
        Update();
    }
    
    public static TutorialBlinking Create(GameObject obj, Color color1, Color color2)
    {
        // AddComponent returns before Start runs, so the colours set here are in place when Start
        // reads _color1.
        TutorialBlinking blinking = obj.AddComponent<TutorialBlinking>();

        blinking._color1 = color1;
        blinking._color2 = color2;

        return blinking;
    }
    
    private const string scalingAnimation = "TutorialBlinking";
    
    public void OnDisable()
    {
        // Jumps the scaling clip to its end and samples it, so a disabled object is not left at a
        // mid-animation scale.
        if (animation != null && animation[scalingAnimation] != null)
        {
            animation[scalingAnimation].normalizedTime = 1;
            animation.Sample();
        }
    }
    
    public void StartScalingAnimation(AnimationClip selectionAnimation)
    {
        if (animation == null)
            gameObject.AddComponent<Animation>();

        // An animation that is already playing is left alone, so a second call does not restart
        // it.
        if (animation.isPlaying)
            return;
        
        if (animation[scalingAnimation] == null)
            animation.AddClip(selectionAnimation, scalingAnimation);
        
        animation.Play(scalingAnimation, AnimationPlayMode.Mix);
    }
    
    public void Stop()
    {
		for (int i = 0; i < _subMaterials.Count; ++i)
        {
            // Restores each material by index from the lists filled in AddMaterial; the colour is
            // written back only where the material has a _Color property.
            _subMaterials[i].shader = _oldShaders[i];
            if (_subMaterials[i].HasProperty("_Color"))
                _subMaterials[i].SetColor("_Color", _oldColors[i]);
        }
    }

    private void AddMaterial(Material material, Color visibleColor, Shader visibleShader, bool inverted)
    {
        _visibleColors.Add(visibleColor);
        _visibleShaders.Add(visibleShader);
        _inverted.Add(inverted);
        
        _oldColors.Add(material.HasProperty("_Color") ? material.GetColor("_Color") : Color.white);
        _oldShaders.Add(material.shader);
        _subMaterials.Add(material);
    }
    
    private void Update()
    {
        // Equal colours mean there is no pulse, so the colour Start wrote stays in place.
        if (_color1 == _color2)
            return;
        
        // Uses real time, so the pulse continues while Time.timeScale is 0; at speed 10 one cycle
        // lasts about 0.63 seconds.
        float elapsed = Time.realtimeSinceStartup * speed;
        float lerp = (Mathf.Sin(elapsed) + 1) / 2;

        for (int i = 0; i < _subMaterials.Count; i++)
        {
            float l = _inverted[i] ? (1.0f - lerp) : lerp;

            // lerp runs from 0 to 1: at 1 the result is _color1 and at 0 it is _color2. With the
            // white and grey that TutorialGUI passes, a lerp of 0.5 gives 0.75 grey.
            Color color = _color1 * l + _color2 * (1 - l);

            _subMaterials[i].SetColor("_Color", color * _visibleColors[i]);
        }
    }
    
    public void SetSecondColor()
    {
        for (int i = 0; i < _subMaterials.Count; i++)
        {
            // Writes _color2 without multiplying it by each renderer's own colour.
            _subMaterials[i].SetColor("_Color", _color2);
        }
    }
}
