/*
 * Emits a burst of particles at a position from a per-colour system of the chosen kind, and
 * registers itself on DataHolder.Instance in Awake so other code can reach it there.
 */
using UnityEngine;

/// <summary>
/// One scene particle system per kind and colour; each array is indexed in ParticleColor order.
/// </summary>
public class ParticleManager : MonoBehaviour
{
    public ParticleSystem[] splashParticles;
    public ParticleSystem[] sparkleParticles;
    public int emitCount = 10;

    void Awake()
    {
        DataHolder.Instance.particleManager = this;
    }

    public void Emit(Vector3 position, ParticleSys sys, ParticleColor color)
    {
        ParticleSystem[] systems;
        switch (sys)
        {
            case ParticleSys.sparkle:
                systems = sparkleParticles;
                break;
            // Every kind but sparkle falls back to the splash systems.
            default:
                systems = splashParticles;
                break;
        }

        int index = (int)color;
        // A missing array, an index past its end or an empty slot only logs and emits nothing.
        if (systems == null || index >= systems.Length || systems[index] == null)
        {
            Debug.Log("ParticleManager: no " + sys + " particles for " + color);
            return;
        }
        systems[index].transform.position = position;
        systems[index].Emit(emitCount);
    }
}
