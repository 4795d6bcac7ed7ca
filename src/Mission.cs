/*
 * Holds the base for server missions plus a last-player-standing mode. Players are added to the
 * server's shared missionPlayers list before a mission is entered, UpdateMission runs repeatedly
 * while it is the current mission, and ExitMission clears that list. BattleRoyale spawns a death
 * zone entity subscribed to those players, drops players as they die, and pays and announces the
 * sole survivor.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Linq;

public abstract class Mission {
	protected ShManager manager;
	public int index;
	public string name;

	public abstract void EnterMission();
	public abstract void UpdateMission();
	
	public Mission(ShManager manager, int index, string name){
		this.index = index;
		this.manager = manager;
		this.name = name;
	}

	/// <summary>
	/// Asks the server to start a vote by sending a zero byte and this mission's index, then closes
	/// the open menu.
	/// </summary>
	public void StartVote(){
		manager.clManager.SendToServer(Channel.Reliable, MessageTypes.StartVote, (byte)0, index);
		manager.clManager.DestroyCurrentMenu();
	}

	public virtual void ExitMission(){
		manager.svManager.missionPlayers.Clear();
	}
}

public class BattleRoyale : Mission {
	private ShEntity deathZone;
	private int lastCount;

	public BattleRoyale(ShManager manager, byte index, string name) : base(manager, index, name){} 

	private void SendCount(int count){
		lastCount = count;
		deathZone.svEntity.Send(SendTo.All, Channel.Reliable, ClPacket.CounterUpdate, count);
	}

	public override void EnterMission(){
		foreach (ShPlayer player in manager.svManager.missionPlayers){
			Transform spawn = manager.svManager.GetRandomSpawn();
			player.svPlayer.SvReset(spawn.position, spawn.rotation, 0);
		}
		Bounds bounds = manager.bounds;
		Vector3 randomPosition = new Vector3(Random.Range(bounds.min.x, bounds.max.x), 0, Random.Range(bounds.min.z, bounds.max.z));
		deathZone = manager.svManager.AddNewEntity(manager.deathZonePrefab, manager.svManager.missionPlayers, randomPosition, Quaternion.identity);
		SendCount(deathZone.svEntity.subscribedPlayers.Count);
	}


	public override void UpdateMission(){
		// Dead players are gathered first so that the subscribed collection is not changed while
		// it is being enumerated.
		List<ShPlayer> removeList = new List<ShPlayer>();
		foreach (ShPlayer player in deathZone.svEntity.subscribedPlayers){
			if (player.IsDead()) removeList.Add(player);
		}
		foreach(ShPlayer player in removeList){
			player.svPlayer.Send(SendTo.Self, Channel.Reliable, ClPacket.CounterUpdate, 0);
			deathZone.svEntity.RemoveSubscribedPlayer(player);
		}
		// Example: four players start and two die, so the count of 2 differs from lastCount 4 and
		// 2 is sent. When one remains, that survivor gets 3000 and curMission is cleared. With
		// zero survivors nobody is paid.
		if (deathZone.svEntity.subscribedPlayers.Count != lastCount){
			if (deathZone.svEntity.subscribedPlayers.Count <= 1){
				foreach (ShPlayer winner in deathZone.svEntity.subscribedPlayers) {
					winner.svEntity.Send(SendTo.All, Channel.Unsequenced, ClPacket.GameMessage, winner.username + " has won Battle Royale!");
					winner.TransferMoney(DeltaInv.AddToMe, 3000, true);
                    break;
				}
				manager.svManager.curMission = null;
			}
			else SendCount(deathZone.svEntity.subscribedPlayers.Count);
		}
	}

	public override void ExitMission(){
		SendCount(0);
		deathZone.Destroy();
		base.ExitMission ();
	}
}
