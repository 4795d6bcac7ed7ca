/*
 * Serializable settings for each job and for random AI pools.
 */
using System;
using UnityEngine;

[Serializable]
public sealed class JobInfo
{
    public string jobName;
    public string jobDescription;

    public GroupIndex groupIndex;

    public int attackLevel;

    public Color jobColor;
    public RankItems[] rankItems;
    public int maxCount;

    public float spawnRate;
    /// <summary>
    /// Runtime tally kept out of serialization, so it starts at 0 on load.
    /// </summary>
    [NonSerialized]
    public int count;
}

[Serializable]
public sealed class RandomInfo
{
    public byte jobIndex;
    public int poolSize;
    public GameObject[] vehicles;
}
