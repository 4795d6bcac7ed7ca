/*
 * Blood-splat variant of the particle buffer. On each reuse it also resets the instance's Blood
 * component and then hides all of its direct child objects.
 */
using UnityEngine;

public class SplatBuffer : ParticleBuffer
{
    private Blood[] bloodScripts;

    public override void Initialize(GameObject prefab, int capacity)
    {
        base.Initialize(prefab, capacity);
        bloodScripts = new Blood[capacity];
        for (var i = 0; i < capacity; i++)
        {
            bloodScripts[i] = buffer[i].GetComponent<Blood>();
        }
    }

    public override void Execute(RaycastHit hit, Transform parent)
    {
        base.Execute(hit, parent);
        bloodScripts[index].Initialize();
        // Runs after Blood.Initialize, so any children that Initialize turns on are hidden again.
        foreach (Transform child in transforms[index].transform) {
            child.gameObject.SetActive(false);
        }
    }
}
