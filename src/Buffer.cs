/*
 * Fixed-size ring of prefab instances, all created up front and handed out in rotation. Each call
 * returns the slot after the last one used, wrapping back to the start.
 */
using UnityEngine;

public abstract class Buffer : MonoBehaviour
{
    protected int capacity;
    protected int index;

    protected GameObject[] buffer;

    public virtual void Initialize(GameObject prefab, int capacity)
    {
        this.capacity = capacity;
        buffer = new GameObject[capacity];

        for (index = 0; index < capacity; ++index)
        {
            buffer[index] = Instantiate(prefab);
        }
        // Reset to -1 so the first Increment lands on slot 0.
        index = -1;
    }

    protected void Increment()
    {
        // With capacity 3, successive calls give 0, 1, 2, 0, reusing the oldest instance.
        index = ++index % capacity;
    }

    public GameObject GetNext()
    {
        Increment();
        return buffer[index];
    }
}
