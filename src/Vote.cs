/*
 * Implements server votes. CheckVote validates and stores a target ID, and EndVote later acts on
 * the server's votedPlayers list.
 */
using UnityEngine;


public abstract class Vote {
	protected int index;
	protected ShManager manager;
	public GameObject votePanelPrefab;

	public abstract bool CheckVote(int ID);
	public abstract void EndVote();

	public Vote(ShManager manager, int index, GameObject votePanelPrefab){
		this.index = index;
		this.manager = manager;
		this.votePanelPrefab = votePanelPrefab;
	}
}

public class VoteMission : Vote {
	private int ID;

	public VoteMission(ShManager manager, int index, GameObject votePanelPrefab) : base(manager, index, votePanelPrefab){}

	public override bool CheckVote(int ID){
		// The ID is stored even when the check fails.
		this.ID = ID;
		return (ID >= 0 && ID < manager.missions.Length && manager.svManager.curMission == null);
	}

	public override void EndVote(){
		// Needs at least two voters. Every voter becomes a mission player before SetMission runs.
		if (manager.svManager.votedPlayers.Count >= 2){
			foreach (ShPlayer player in manager.svManager.votedPlayers){
				manager.svManager.missionPlayers.Add(player);
			}
			manager.svManager.SetMission(ID);
		}
	}
}

public class VoteKick : Vote {
	public ShPlayer player;

	public VoteKick(ShManager manager, int index, GameObject votePanelPrefab) : base(manager, index, votePanelPrefab){}

	public override bool CheckVote(int ID){
		player = manager.FindByID<ShPlayer>(ID);
		return (player && !player.svPlayer.IsServerside() && !player.admin);
	}

	public override void EndVote(){
		// Needs more than three votes and more than 40% of the players. With 20 players that means
		// 9 votes; with 5 players it means 4.
		if (player && manager.svManager.votedPlayers.Count > 3 && manager.svManager.votedPlayers.Count > (manager.svManager.players.Count * 0.4f)) manager.svManager.Kick (player.svPlayer.connection);
	}
}
