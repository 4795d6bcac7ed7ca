/*
 * Ring buffer of hit effects. It caches each instance's Transform, ParticleSystem and AudioSource
 * once, so that Execute can place, show and play the next effect at a raycast hit without repeated
 * component lookups.
 */
using UnityEngine;

public class ParticleBuffer : Buffer
{
    protected Transform[] transforms;
    private AudioSource[] audioSources;
    private ParticleSystem[] particles;

    public override void Initialize(GameObject prefab, int capacity)
    {
        base.Initialize(prefab, capacity);

        transforms = new Transform[capacity];
        audioSources = new AudioSource[capacity];
        particles = new ParticleSystem[capacity];

        for (var i = 0; i < capacity; i++)
        {
            transforms[i] = buffer[i].GetComponent<Transform>();
            particles[i] = buffer[i].GetComponent<ParticleSystem>();
            audioSources[i] = buffer[i].GetComponent<AudioSource>();
        }
    }

    public virtual void Execute(RaycastHit hit, Transform parent)
    {
        Increment();
        // Parenting to the hit object makes the effect move with it.
        transforms[index].SetParent(parent);
        // FromToRotation turns the prefab's forward axis to point along the surface normal.
        transforms[index].SetPositionAndRotation(hit.point, Quaternion.FromToRotation(Vector3.forward, hit.normal));
        buffer[index].SetActive(true);
        particles[index].Play();
        audioSources[index].Play();
    }
}
