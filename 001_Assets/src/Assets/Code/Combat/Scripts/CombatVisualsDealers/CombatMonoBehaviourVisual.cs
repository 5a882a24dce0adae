/*
 * Visual behaviour for combat objects. OnSpawn moves the object and its children to the light
 * culling layer and caches its AudioSource. OnShowEffect spawns an effect under _raysStore and
 * schedules its removal, so _raysStore must be set before it runs. OnKillVisual unloads the clip,
 * then destroys the object.
 */
using System;
using UnityEngine;

public class CombatMonoBehaviourVisual : CombatMonoBehaviour
{
	public LayerMask lightCullingLayer;
	
	protected GameObject _gameObjectForlightCullingLayer;
	
	protected AudioSource _audioSource;
	
	protected RaysStore _raysStore;
	
	public virtual void OnSpawn ()
	{
		UpdateLightCullingLayer();
		
		_audioSource = gameObject.GetComponent<AudioSource>();
	}
	
	protected void UpdateLightCullingLayer()
	{
		if(lightCullingLayer.value != 0)
		{
			if(_gameObjectForlightCullingLayer == null)
			{
				_gameObjectForlightCullingLayer = gameObject;
			}
			
			foreach (Transform _t in _gameObjectForlightCullingLayer.transform.GetComponentsInChildren<Transform>())
			{
				// Turns a one-bit mask into its layer index: a mask value of 256 gives log2 = 8,
				// so layer 8.
				_t.gameObject.layer = Mathf.RoundToInt(Mathf.Log(lightCullingLayer.value, 2));
			}
		}
	}
	
	public virtual void OnKillVisual()
	{
		UnloadSound();
		GameObject.Destroy(gameObject);
	}
	
	public void PlaySound(string resource)
	{
		if(_audioSource)
		{
			SoundUtils.SetClip(_audioSource, resource);
		}
	}
	
	protected void UnloadSound ()
	{
		if(_audioSource && _audioSource.clip != null)
		{
			Resources.UnloadAsset(_audioSource.clip);
		}
	}
	
	public virtual void OnShowEffect(EffectInfo info)
	{
		if (info.resource != string.Empty) {
			GameObject go = _raysStore.LoadEffect(info.resource, false);
			Transform t = go.transform;	
			t.parent = _raysStore.transform;
			t.localPosition = transform.position;
			
			if(go.name.Contains("Shield") && go.GetComponent<ParticleSystem>())
			{
				go.GetComponent<ParticleSystem>().startRotation = (SceneSide == CombatSpawner.enemySide? -55: 155)*Mathf.Deg2Rad;
				t.localRotation = Quaternion.AngleAxis(SceneSide == CombatSpawner.enemySide? 163.11f: 16.89f, Vector3.up);
			}
			// A delay of -1 means the particle system's duration, or 2 seconds when there is none.
			// The chosen value is written back into info.
			if (info.delay == -1)
			{			
				if(go.GetComponent<ParticleSystem>())
				{
					info.delay = go.GetComponent<ParticleSystem>().duration;
				} else
				{
					info.delay = 2f;
				}
			}
			_raysStore.StartCoroutine(_raysStore.DestroyEffect(go, info.delay));
		}
		
		if (info.sound != string.Empty) {
			// The sound is routed through the post to the weapon visual with this object's side
			// and id, not played on this object's source.
			post.MessageToWeaponVisual("PlaySound", SceneSide, SceneId, info.sound);
		}
		
	}
}
