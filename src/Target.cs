/*
 * Pays the thrower of a thrown object round(distance^1.5), measured from positionT. For example,
 * 16 units gives 64.
 */
using UnityEngine;

public class Target : MonoBehaviour {
	[SerializeField] Transform positionT;

	protected void OnTriggerEnter(Collider other){
		ShThrown thrown = other.GetComponent<ShThrown>();
		if (thrown){
			ShPlayer player = thrown.svThrown.thrower;
			if (player){
				int distanceValue = Mathf.RoundToInt(Mathf.Pow(Vector3.Distance(positionT.position, player.GetPosition ()), 1.5f));
                player.TransferMoney(DeltaInv.AddToMe, distanceValue, true);
			}
			// The object is destroyed even when it has no thrower.
			thrown.Destroy();
		}
	}
}
