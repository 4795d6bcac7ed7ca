/*
 * Recycles arrays through a FIFO queue. Get reuses the oldest returned array and creates one only
 * when the queue is empty.
 */
using System;
using System.Collections.Generic;

public abstract class ArrayPool<T> where T : class
{
	Queue<T> queue = new Queue<T>();

	protected abstract T Create(int size);
	
	/// <summary>
	/// A reused array comes back whatever its length, so size only applies when a new array is
	/// made.
	/// </summary>
	public T Get(int size)
	{
		if (queue.Count > 0)
		{
			return queue.Dequeue();
		}
		else
		{
			return Create(size);
		}
	}
	
	public void Return(T obj)
	{
		// Null is ignored, so Get never hands back null from the queue.
		if (obj != null)
		{
			queue.Enqueue(obj);
		}
	}
}

public class ByteArrayPool : ArrayPool<Byte[]>
{
	public static readonly ByteArrayPool Instance = new ByteArrayPool();
	
	protected override Byte[] Create(int size)
	{
		return new Byte[size];
	}
}

public class FloatArrayPool : ArrayPool<Single[]>
{
	public static readonly FloatArrayPool Instance = new FloatArrayPool();
	
	protected override Single[] Create(int size)
	{
		return new Single[size];
	}
}
