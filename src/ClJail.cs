/*
 * Destroys the shared jail's spawn transform once the client entity initializes.
 */
using UnityEngine;

public class ClJail : ClEntity {
    [SerializeField] private ShJail jail;

    public override void Initialize() {
        base.Initialize();
        Destroy(jail.jailSpawn.gameObject);
    }
}
