/*
 * Plays this object's particle system on start, then destroys the object after three seconds.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class ExplosionEffect: MonoBehaviour
{
    ParticleSystem particle;
    void Start()
    {
        particle = GetComponent<ParticleSystem>();
        particle.Play();

        Destroy(gameObject, 3.0f);
    }
}
