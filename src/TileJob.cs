/*
 * Parallel transform job that shifts each tile by offset, sets its scale, and wraps its x/z
 * position into a span-wide square starting at origin, flattening y to 0.
 */
using UnityEngine;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine.Jobs;

public struct TileJob : IJobParallelForTransform
{
    [ReadOnly]
    public Vector3 offset;
    [ReadOnly]
    public Vector3 scale;
    [ReadOnly]
    public Vector3 origin;
    [ReadOnly]
    public float span;

    public void Execute(int i, TransformAccess t)
    {
        t.localPosition += offset;
        t.localScale = scale;
        Vector3 relative = new Vector3(t.localPosition.x - origin.x, 0, t.localPosition.z - origin.z);
        // The double modulo keeps negative values in range: relative -2 with span 10 gives 8.
        t.localPosition = new Vector3(origin.x + (relative.x % span + span) % span, 0, origin.z + (relative.z % span + span) % span);
    }
}
