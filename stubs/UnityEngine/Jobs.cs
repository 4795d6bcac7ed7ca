// Plain stand-in for the engine: jobs run at once on this thread; also NavMesh, scenes and shadow modes.
using System;
using Unity.Jobs;

namespace Unity.Jobs
{
	public interface IJobParallelFor { void Execute(int index); }

	public struct JobHandle { public void Complete() { } }

	public static class IJobParallelForExtensions
	{
		public static JobHandle Schedule<T>(this T jobData, int arrayLength, int innerloopBatchCount, JobHandle dependsOn = default) where T : struct, IJobParallelFor
		{
			for (int i = 0; i < arrayLength; i++) jobData.Execute(i);
			return default;
		}
	}
}

namespace Unity.Jobs.LowLevel.Unsafe
{
	static class JobsUtility { }
}

namespace Unity.Collections
{
	public enum Allocator { TempJob }

	public struct NativeArray<T> : IDisposable where T : struct
	{
		T[] a;
		public NativeArray(T[] array, Allocator allocator) { a = (T[])array.Clone(); }
		public T this[int index] { get => a[index]; set => a[index] = value; }
		public void CopyTo(T[] array) => a.CopyTo(array, 0);
		/// <summary>
		/// Nothing is freed here and the array stays usable after Dispose, where Unity frees it.
		/// </summary>
		public void Dispose() { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class ReadOnlyAttribute : Attribute { }
}

namespace UnityEngine.Jobs
{
	public interface IJobParallelForTransform { void Execute(int index, TransformAccess transform); }

	public struct TransformAccess
	{
		internal Transform t;
		public Vector3 localPosition { get => t.localPosition; set => t.localPosition = value; }
		public Vector3 localScale { get => t.localScale; set => t.localScale = value; }
	}

	public struct TransformAccessArray : IDisposable
	{
		internal Transform[] a;
		public TransformAccessArray(Transform[] transforms, int desiredJobCount = -1) { a = transforms; }
		public void Dispose() { }
	}

	public static class IJobParallelForTransformExtensions
	{
		public static JobHandle Schedule<T>(this T jobData, TransformAccessArray transforms, JobHandle dependsOn = default) where T : struct, IJobParallelForTransform
		{
			for (int i = 0; i < transforms.a.Length; i++) jobData.Execute(i, new TransformAccess { t = transforms.a[i] });
			return default;
		}
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, ShadowsOnly }
}

namespace UnityEngine.AI
{
	public sealed class NavMeshPath
	{
		internal Vector3[] c = { };
		public int GetCornersNonAlloc(Vector3[] results)
		{
			int n = Math.Min(c.Length, results.Length);
			Array.Copy(c, results, n);
			return n;
		}
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;
		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
		{
			// This always gives a straight two-corner path and true, and ignores the area mask,
			// where Unity searches the baked NavMesh.
			path.c = new[] { sourcePosition, targetPosition };
			return true;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		/// <summary>
		/// The build index is ignored here, where Unity loads the scene with that index.
		/// </summary>
		public static void LoadScene(int sceneBuildIndex) => PlayerLoop.LoadScene();
	}
}
