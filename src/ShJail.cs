/*
 * Registers itself as the manager's jail before base initialization runs.
 */
using UnityEngine;

public class ShJail : ShEntity {
	public SvJail svJail;
	public ClJail clJail;

    public Transform jailSpawn;

    public override void Initialize () {
        manager.jail = this;
        base.Initialize();
    }
}
