/*
 * Watches objects leaving the jail trigger on the server. A thrown object matching the configured
 * ball is destroyed. A prisoner who isn't serverside and can move gets a prison break crime when
 * leaving. That player's job is also reset, and they are sent a timer removal message.
 */
using UnityEngine;

public class SvJail : SvEntity {
    public ShJail jail;
    [SerializeField] private ShThrown ballthrown; //destroy ball thrown at prison window

	protected void OnTriggerExit (Collider other) {
		if (isActiveAndEnabled) {
			ShThrown thrown = other.GetComponent<ShThrown>();
			if (thrown && thrown.index == ballthrown.index) {
                thrown.Destroy();
                return;
            }

            ShMovable movable = other.GetComponent<ShMovable>();
            if (movable) {
                ShPlayer player = movable.ActiveController();
                if (player && !player.svPlayer.IsServerside() && player.job is Prisoner && player.CanMove()) { //if not serverside and is a prisoner
                    player.svPlayer.SvAddCrime(CrimeIndex.PrisonBreak, null);
                    player.svPlayer.SvResetJob(false);
                    player.svPlayer.Send(SendTo.Self, Channel.Reliable, ClPacket.DestroyTimer);
                }
            }
		}
	}
}
