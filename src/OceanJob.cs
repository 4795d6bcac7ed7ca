/*
 * Parallel job that sets each mesh vertex's height from time- and weather-driven Perlin noise.
 */
using UnityEngine;
using Unity.Collections;
using Unity.Jobs;

public struct OceanJob : IJobParallelFor
{
	public NativeArray<Vector3> vertices;
	[ReadOnly]
	public float time;
	[ReadOnly]
	public float weatherFraction;

	public static float WaterLevel(float time, float weatherFraction, float x, float z)
	{
		// Lerp clamps its factor, so offset is -6 below weatherFraction 0.82 and reaches 4 at
		// about 0.849.
		float offset = Mathf.Lerp(-6f, 4f, (weatherFraction - 0.82f) * 35f);

		// PerlinNoise pulsate
		float t = time * 0.2f;

		return Mathf.Lerp(1f, 5f, weatherFraction) * Mathf.PerlinNoise(t + x, t + z) + offset;
	}

	public void Execute(int i)
	{
		Vector3 temp = vertices[i];
		// Absolute coordinates make the surface mirror across both axes.
		temp.y = WaterLevel(time, weatherFraction, Mathf.Abs(temp.x), Mathf.Abs(temp.z));
		vertices[i] = temp;
	}
}
