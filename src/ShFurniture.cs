/// <summary>
/// Furniture only passes the hit check inside the player's own apartment, and the main client shows
/// a message otherwise. On completion the server switches the player to hands before the base
/// placement runs.
/// </summary>
public class ShFurniture : ShPlaceable {

		public override bool HitCheck (ref UnityEngine.RaycastHit hit) {
				if (!player.InOwnApartment()) {
						if (player.IsClientMain())
								manager.clManager.ShowGameMessage("Must place in your apartment");
						return false;
				}
				else
						return base.HitCheck(ref hit);
		}

	protected override void HitComplete (UnityEngine.RaycastHit hit) {
			if (manager.isServer) //unequip immediately for serverside entity tracking 
					player.svPlayer.SvSetEquipable(manager.hands.index);
			base.HitComplete(hit);
	}
}
