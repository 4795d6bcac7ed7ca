/*
 * Trigger that adds a Trespassing crime to the controlling player of any movable that enters,
 * unless that player's job group is LawEnforcement.
 */
using UnityEngine;

public class RestrictedArea : MonoBehaviour {
	protected void OnTriggerEnter(Collider other){
		ShMovable movable = other.GetComponent<ShMovable>();
		if (movable){
			ShPlayer player = movable.ActiveController();
			if (player && player.job.info.groupIndex != GroupIndex.LawEnforcement){
				player.svPlayer.SvAddCrime(CrimeIndex.Trespassing, null);
			}
		}
	}
}
