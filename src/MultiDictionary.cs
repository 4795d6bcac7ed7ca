/*
 * Two-key and three-key dictionaries built from nested Dictionary instances, with custom
 * enumerators that yield only the values. The indexer setter creates missing inner levels on
 * demand. Remove deletes inner levels that become empty, working upward, so no stored inner
 * dictionary is ever left empty. The enumerators depend on this: when they step to the next outer
 * entry they read its first item without checking that it has one. Enumeration walks by position
 * using ElementAt, so each step rescans from the start, and positions shift if the map changes
 * mid-enumeration.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MultiDictionary<K1, K2, V> : IEnumerable
{
    /// <summary>
    /// Maps key1 to an inner dictionary keyed by key2; inner dictionaries exist only while they
    /// hold at least one value.
    /// </summary>
    private readonly Dictionary<K1, Dictionary<K2, V>> map = new Dictionary<K1, Dictionary<K2, V>>();

    public V this[K1 key1, K2 key2]
    {
        get
        {
            // Throws KeyNotFoundException if either key is absent, so check with ContainsKey first
            // when a miss is possible.
            return map[key1][key2];
        }
        set
        {
            if (!map.ContainsKey(key1))
            {
                map[key1] = new Dictionary<K2, V>();
            }
            map[key1][key2] = value;
        }
    }

    public bool ContainsKey(K1 key1, K2 key2)
    {
        return map.ContainsKey(key1) && map[key1].ContainsKey(key2);
    }

    /// <summary>
    /// Returns false without changes when the pair is absent; removing the last key2 under key1
    /// also drops key1.
    /// </summary>
    public bool Remove(K1 key1, K2 key2)
    {
        if (ContainsKey(key1, key2))
        {
            map[key1].Remove(key2);
            if (map[key1].Count == 0)
            {
                map.Remove(key1);
            }
            return true;
        }
        return false;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public MultiDictionaryEnum<K1, K2, V> GetEnumerator()
    {
        return new MultiDictionaryEnum<K1, K2, V>(map);
    }

    public void Clear()
    {
        map.Clear();
    }
}

public sealed class MultiDictionaryEnum<K1, K2, V> : IEnumerator
{
    private readonly Dictionary<K1, Dictionary<K2, V>> map;
    private int i1;
    /// <summary>
    /// Starts at -1 so the first MoveNext lands on the first inner entry, position 0.
    /// </summary>
    private int i2 = -1;

    public MultiDictionaryEnum(Dictionary<K1, Dictionary<K2, V>> map)
    {
        this.map = map;
    }

    /// <summary>
    /// For a map {a:{1,2}, b:{3}}, successive calls visit (0,0), (0,1), (1,0) and then return
    /// false. After the last outer entry, i1 stays past the end, so further calls keep returning
    /// false.
    /// </summary>
    public bool MoveNext()
    {
        if (i1 >= map.Count)
        {
            return false;
        }
        i2++;
        if (i2 >= map.ElementAt(i1).Value.Count)
        {
            i1++;
            if (i1 >= map.Count)
            {
                return false;
            }
            i2 = 0;
        }
        return true;
    }

    public void Reset()
    {
        i1 = 0;
        i2 = -1;
    }

    object IEnumerator.Current
    {
        get { return Current; }
    }

    /// <summary>
    /// Resolves both positions afresh on every read, each by a linear ElementAt scan.
    /// </summary>
    public V Current { get { return map.ElementAt(i1).Value.ElementAt(i2).Value; } }
}

public class MultiDictionary<K1, K2, K3, V> : IEnumerable
{
    private readonly Dictionary<K1, Dictionary<K2, Dictionary<K3, V>>> map = new Dictionary<K1, Dictionary<K2, Dictionary<K3, V>>>();

    public V this[K1 key1, K2 key2, K3 key3]
    {
        get
        {
            return map[key1][key2][key3];
        }
        set
        {
            if (!map.ContainsKey(key1))
            {
                map[key1] = new Dictionary<K2, Dictionary<K3, V>>();
            }
            // Fills in the second level separately, because key1 may already exist without key2.
            if (!map[key1].ContainsKey(key2))
            {
                map[key1][key2] = new Dictionary<K3, V>();
            }
            map[key1][key2][key3] = value;
        }
    }

    public bool ContainsKey(K1 key1, K2 key2, K3 key3)
    {
        return map.ContainsKey(key1) && map[key1].ContainsKey(key2) && map[key1][key2].ContainsKey(key3);
    }

    /// <summary>
    /// Removal cascades: an emptied key3 level removes key2, and an emptied key2 level then removes
    /// key1.
    /// </summary>
    public bool Remove(K1 key1, K2 key2, K3 key3)
    {
        if (ContainsKey(key1, key2, key3))
        {
            map[key1][key2].Remove(key3);
            if (map[key1][key2].Count == 0)
            {
                map[key1].Remove(key2);
            }
            if (map[key1].Count == 0)
            {
                map.Remove(key1);
            }
            return true;
        }
        return false;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public MultiDictionaryEnum<K1, K2, K3, V> GetEnumerator()
    {
        return new MultiDictionaryEnum<K1, K2, K3, V>(map);
    }

    public void Clear()
    {
        map.Clear();
    }
}

public sealed class MultiDictionaryEnum<K1, K2, K3, V> : IEnumerator
{
    private readonly Dictionary<K1, Dictionary<K2, Dictionary<K3, V>>> map;
    private int i1;
    private int i2;
    private int i3 = -1;

    public MultiDictionaryEnum(Dictionary<K1, Dictionary<K2, Dictionary<K3, V>>> map)
    {
        this.map = map;
    }

    /// <summary>
    /// Same walk as the two-key enumerator with one more level. i3 overflows into i2, and i2
    /// overflows into i1, with each inner index reset to 0. For {a:{x:{1,2}}, b:{y:{3}}}, the
    /// visits are (0,0,0), (0,0,1), (1,0,0).
    /// </summary>
    public bool MoveNext()
    {
        if (i1 >= map.Count)
        {
            return false;
        }
        i3++;
        if (i3 >= map.ElementAt(i1).Value.ElementAt(i2).Value.Count)
        {
            i2++;
            if (i2 >= map.ElementAt(i1).Value.Count)
            {
                i1++;
                if (i1 >= map.Count)
                {
                    return false;
                }
                i2 = 0;
            }
            i3 = 0;
        }
        return true;
    }

    public void Reset()
    {
        i1 = i2 = 0;
        i3 = -1;
    }

    object IEnumerator.Current
    {
        get { return Current; }
    }

    public V Current { get { return map.ElementAt(i1).Value.ElementAt(i2).Value.ElementAt(i3).Value; } }
}
