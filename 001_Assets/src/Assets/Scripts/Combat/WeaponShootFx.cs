/*
 * Wraps this object's particle system, which Awake caches. Emit releases one particle per call,
 * and Stop halts it together with its children.
 */
using UnityEngine;

[AddComponentMenu("Combat/WeaponShootFx")]
public class WeaponShootFx : MonoBehaviour {
    ParticleSystem _particles;
    public float rotationSpeed = 1000;

    void Awake() {
        _particles = particleSystem;
    }

    public void Emit() {
        _particles.Emit(1);
    }

    public void Stop() {
        _particles.Stop(true);
    }
}
