/*
 * Keeps items stamped with Time.time when they are added. Flush drops them from the front once
 * they are older than timeout, which works because entries arrive in time order. Contains scans
 * what remains.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FlushQueue<T>
{
	float timeout;
	Queue<KeyValuePair<T,float>> items = new Queue<KeyValuePair<T,float>>();

	public FlushQueue(float timeout)
	{
		this.timeout = timeout;
	}
	
	public void Add(T item)
	{
		items.Enqueue(new KeyValuePair<T, float>(item, Time.time));
	}
	
	public void Flush()
	{
		float time = Time.time - timeout;
		
		while (items.Count > 0)
		{
			// Stops at the first entry that is still fresh, since every later entry is newer.
			if (items.Peek().Value < time)
			{
				items.Dequeue();
			} else
			{
				break;
			}
		}
	}
	
	public bool Contains(T item)
	{
		if (items.Count > 0)
		{
			KeyValuePair<T,float>[] itemsArray = items.ToArray();
			for (int i = 0; i < itemsArray.Length; i++)
			{
				if (itemsArray[i].Key.Equals(item))
					return true;
			}
		}
		
		return false;
	}
}
