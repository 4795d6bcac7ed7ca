/*
 * Builds and runs random spawning along waypoint graphs. Initialize lays spawn points along every
 * node-to-neighbor edge and buckets them by sector of places[0]. It then fills pools of bots per
 * randomInfo entry, plus transports in the vehicle subclass. SpawnRandom rolls each spawn point in
 * a sector against a rate that falls as the sector fills, taking idle entities round-robin.
 * SpawnAttack sends one police bot to a target's door.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System;

[System.Serializable]
public class WaypointGroup
{
	protected ShManager manager;
	public Transform waypointT;   // root, only gets children
	public float spawnRate;
	public int loopLimit;
	[NonSerialized] public List<ShPlayer>[] randomPlayers;
	protected int[] randomPlayerIndex;
	[NonSerialized] public MultiDictionary<Transform,int,int,List<Spawn>> spawns = new MultiDictionary<Transform,int,int,List<Spawn>>();
	
	/// <summary>
	/// Lowers spawnRate in a straight line with how many T the sector holds. For example, limit 20
	/// with 5 present and spawnRate 0.4 gives (1 - 0.25) * 0.4 = 0.3. At or above the limit the
	/// rate is zero or less, so no roll passes, and an unknown sector keeps the full rate.
	/// </summary>
	protected float AdjustedSpawnRate<T>(int x, int z, float limit)
	{
		if (manager.svManager.sectors.ContainsKey(manager.places[0].transform, x, z))
		{
			int count = manager.svManager.sectors[manager.places[0].transform, x, z].AreaTypeCount(typeof(T));
			return (1 - (float)count / limit) * spawnRate;
		}
		return spawnRate;
	}
	
	protected virtual void InitializeStartEntities()
	{
		// One pool and one round-robin cursor per randomInfo entry, in the same order.
		randomPlayers = new List<ShPlayer>[manager.randomInfo.Length];
		randomPlayerIndex = new int[manager.randomInfo.Length];
		for (int i = 0; i < randomPlayers.Length; i++)
		{
			randomPlayers[i] = new List<ShPlayer>();
		}
		
		for (int j = 0; j < manager.randomInfo.Length; j++)
		{
			for (int k = 0; k < manager.randomInfo[j].poolSize; k++)
			{
				// Each pooled bot gets a random skin, the entry's job and a random rank within
				// that job.
				ShPlayer player = manager.svManager.AddRandomSpawn(manager.skinPrefabs[UnityEngine.Random.Range(0, manager.skinPrefabs.Length)]) as ShPlayer;
				player.spawnJobIndex = manager.randomInfo[j].jobIndex;
				player.spawnJobRank = UnityEngine.Random.Range(0, player.jobs[player.spawnJobIndex].info.rankItems.Length);
				randomPlayers[j].Add(player);
			}
		}
	}

	public void Initialize(ShManager manager)
	{
		this.manager = manager;
		
		const float stepDist = 8;
		foreach (Transform ct in waypointT)
		{
			WaypointNode node = ct.GetComponent<WaypointNode>();
			foreach (var neighbor in node.neighbors)
			{
				Ray ray = new Ray(ct.position, neighbor.t.position - ct.position);
				float length = Vector3.Distance(ct.position, neighbor.t.position);
				// Places points every 8 units along the edge, leaving out 8 at each end. A 30-unit
				// edge gets points at 8 and 16, and an edge of 16 units or less gets none. Each
				// direction a node lists gets its own points, facing along that direction.
				for (float d = stepDist; d < length - stepDist; d += stepDist)
				{
					Vector3 spawnPos = ray.GetPoint(d);

					Transform placeT = manager.places[0].transform;
					int x = manager.svManager.GetSectorX(spawnPos.x);
					int z = manager.svManager.GetSectorZ(spawnPos.z);
					
					if (!spawns.ContainsKey(placeT, x, z))
					{
						spawns[placeT, x, z] = new List<Spawn>();
					}
					
					spawns[placeT, x, z].Add(new Spawn(
						spawnPos,
						Quaternion.LookRotation(ray.direction),
						neighbor
						));
				}
			}
		}
		
		InitializeStartEntities();
	}

	public virtual void SpawnRandom(int x, int z, ShPlayer spawner)
	{	
		if (!spawns.ContainsKey(manager.places[0].transform, x, z))
			return;

		foreach (Spawn spawn in spawns[manager.places[0].transform, x, z])
		{
			// Player density is capped at 20 per sector.
			if (UnityEngine.Random.value < AdjustedSpawnRate<ShPlayer>(x, z, 20))
			{
				int randomType;
				ShPlayer player = GetAvailable(spawn.position, randomPlayers, randomPlayerIndex, out randomType);

				if (player)
				{
					player.svPlayer.SpawnBot(
						spawn.position,
						spawn.rotation,
						manager.places[0],
						spawn.nextWaypoint,
						spawner,
						null,
						null
					);
				}
			}
		}
	}
	
	public void SpawnAttack(ShPlayer target)
	{
		const int randomType = RandomIndex.Police;
		ShPlayer player = GetAvailable(randomPlayers, randomPlayerIndex, randomType);
		if (player)
		{
			// The bot spawns at the target's door spawn point, or not at all if there is none.
			Transform spawnPoint = target.svEntity.GetDoor().spawnPoint;
			if (spawnPoint)
			{
				player.svPlayer.SpawnBot(
					spawnPoint.position, spawnPoint.rotation,
					target.GetPlace(), null, target, null, target
					);
			}
		}
	}
	
	protected T GetAvailable<T>(List<T>[] randomEntities, int[] randomEntityIndex, int randomType) where T : ShEntity
	{		
		int loop = loopLimit;
		// Advances this type's cursor past active entities, wrapping with modulo. After loopLimit
		// + 1 steps without finding an inactive one it returns null. The cursor stays on the
		// entity it returns.
		while (randomEntities[randomType][randomEntityIndex[randomType]].isActiveAndEnabled)
		{
			if (loop < 0)
				return null;
			--loop;
			
			randomEntityIndex[randomType] = (randomEntityIndex[randomType] + 1) % randomEntities[randomType].Count;
		}
		return randomEntities[randomType][randomEntityIndex[randomType]];
	}

	protected T GetAvailable<T>(Vector3 position, List<T>[] randomEntities, int[] randomEntityIndex, out int randomType) where T : ShEntity
	{		
		T entity = null;
		// Tries types from the last index down, moving each candidate to the position under
		// places[0] and keeping the first that passes SpawnOK. Rejected candidates stay where they
		// were moved.
		randomType = randomEntities.Count() - 1;
		while (randomType >= 0)
		{
			entity = GetAvailable(randomEntities, randomEntityIndex, randomType);
			
			if (entity)
			{
				entity.SetParent(manager.places[0].transform);
				entity.SetPosition(position);
				if (entity.svEntity.SpawnOK())
				{
					return entity;
				}
			}
			
			--randomType;
		}
		
		randomType = 0;
		return entity;
	}
}

[System.Serializable]
public class VehicleWaypointGroup : WaypointGroup
{
	[NonSerialized] public List<ShTransport>[] randomTransports;
	protected int[] randomTransportIndex;

	protected override void InitializeStartEntities()
	{
		base.InitializeStartEntities();
		
		randomTransports = new List<ShTransport>[manager.randomInfo.Length];
		randomTransportIndex = new int[manager.randomInfo.Length];
		for (int i = 0; i < randomTransports.Length; i++)
		{
			randomTransports[i] = new List<ShTransport>();
		}

		for (int j = 0; j < manager.randomInfo.Length; j++)
		{
			// Only entries with vehicles get a filled transport pool; the others stay as empty
			// lists.
			if (manager.randomInfo[j].vehicles.Length > 0)
			{
				for (int k = 0; k < manager.randomInfo[j].poolSize; k++)
				{
					ShTransport vehicle = manager.svManager.AddRandomSpawn(manager.randomInfo[j].vehicles[UnityEngine.Random.Range(0, manager.randomInfo[j].vehicles.Length)]) as ShTransport;
					randomTransports[j].Add(vehicle);
				}
			}
		}
	}

	public override void SpawnRandom(int x, int z, ShPlayer spawner)
	{
		if (!spawns.ContainsKey(manager.places[0].transform, x, z))
			return;

		foreach (Spawn spawn in spawns[manager.places[0].transform, x, z])
		{
			// Transport density is capped at 10 per sector.
			if (UnityEngine.Random.value < AdjustedSpawnRate<ShTransport>(x, z, 10))
			{
				int randomType;
				ShPlayer player = GetAvailable(spawn.position, randomPlayers, randomPlayerIndex, out randomType);

				if (player && manager.randomInfo[randomType].vehicles.Length > 0)
				{
					// The vehicle comes from the same type index as its driver.
					ShTransport vehicle = GetAvailable(randomTransports, randomTransportIndex, randomType);
					if (vehicle)
					{
						Bounds bounds = vehicle.svTransport.meshFilter.mesh.bounds;
                        // The spawn point is skipped when the vehicle's mesh bounds, rotated to
                        // the spawn, overlap anything on the physical mask.
                        if (Physics.CheckBox(spawn.position + bounds.center, bounds.extents, spawn.rotation, MaskIndex.physicalMask))
                        {
                            continue;
                        }
						vehicle.Spawn(spawn.position, spawn.rotation, manager.places[0].transform);
						player.svPlayer.SpawnBot(
							spawn.position,
							spawn.rotation,
							manager.places[0],
							spawn.nextWaypoint,
							spawner,
							vehicle,
							null
						);
					}
				}
			}
		}
	}
}
