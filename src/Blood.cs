using System.Collections.Generic;
using UnityEngine;

public class Blood : MonoBehaviour 
{
    // A reference to this object's myTransform.
    [SerializeField] private Transform myTransform;

    // A reference to the blood particle emitter.
    [SerializeField] private ParticleSystem particles;

    private int index;
    private List<ParticleCollisionEvent> collisionEvents = new List<ParticleCollisionEvent>();

    // Reset the object pool index.
    public void Initialize()
    {
        index = 0;
    }

    // Places pooled blood objects where the particles collide.
    private void OnParticleCollision(GameObject other)
    {
        particles.GetCollisionEvents(other, collisionEvents);
        foreach (ParticleCollisionEvent e in collisionEvents)
        {
            // Leave early if at max capacity
            if (index >= myTransform.childCount)
                return;

            // Set its position
            Transform child = myTransform.GetChild(index);
            child.position = e.intersection;

            // Incedent angle
            if (e.normal != Vector3.zero)                
                child.rotation = Quaternion.LookRotation(e.normal);
            else
                child.rotation = Quaternion.identity;

            // Enable blood
            child.gameObject.SetActive(true);

            // Move to the next object
            index++;
        }
    }
}
