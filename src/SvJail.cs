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
                ShPlayer pleyer = movable.ActiveController();
                if (pleyer && !pleyer.svPlayer.IsServerside() && pleyer.job is Prisoner && pleyer.CanMove()) { //if not serverside and is a prisoner
                    pleyer.svPlayer.SvAddCrime(CrimeIndex.PrisonBreak, null);
                    pleyer.svPlayer.SvResetJob(false);
                    pleyer.svPlayer.Send(SendTo.Self, Channel.Reliable, ClPacket.DestroyTimer);
                }
            }
		}
	}
}
