/*
 * Plain data holder that groups an effect's delay, resource name and sound.
 */
using UnityEngine;

public class EffectInfo {
	public float delay;
	public string resource;
	public string sound = string.Empty;

	public EffectInfo(float delay, string resource, string sound) {
		this.delay = delay;
		this.resource = resource;
		this.sound = sound;
	}
}
