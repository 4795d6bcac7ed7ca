using UnityEngine;
using BeardedManStudios.Forge.Networking.Unity;
using BeardedManStudios.Forge.Networking;
using Barebones.MasterServer;
using UMA.CharacterSystem;

public class ShJail : ShEntity {
	public SvJail svJail;
	public ClJail clJail;

    public Transform jailSpawn;

    public override void Initialize () {
        manager.jail = this;
        base.Initialize();
    }
}
