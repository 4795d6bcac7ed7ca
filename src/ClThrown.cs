/*
 * On destruction, spawns the optional destroyPrefab at the entity's pose under its parent and
 * removes that copy after 5 seconds.
 */
using UnityEngine;

public class ClThrown : ClPhysical
{
    [SerializeField]
    private GameObject destroyPrefab;

    public override void Destroy()
    {
        if (destroyPrefab)
        {
            Destroy(Instantiate(destroyPrefab, entity.GetPosition(), entity.GetRotation(), entity.GetParent().transform), 5f);
        }

        base.Destroy();
    }
}
