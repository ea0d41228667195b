/*
 * Destroys its GameObject once the ParticleSystem's main duration has passed after Start, so a
 * ParticleSystem must be on the same object.
 */
using UnityEngine;

public class ParticleLifeTimeBehaviour : MonoBehaviour
{
    private ParticleSystem _particleSystem;

    private void Awake()
    {
        this._particleSystem = this.GetComponent<ParticleSystem>();
    }

    private void Start()
    {
        Destroy(this.gameObject, this._particleSystem.main.duration);
    }
}
