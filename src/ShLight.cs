using UnityEngine;

public class ShLight : ShEquipable
{
    [SerializeField] private Light lightSource;

    // Called before Start() function.
    public override void Initialize()
    {
        base.Initialize();
        Destroy(lightSource);
        lightSource = null;
    }

    // Initializes the shEquipable when attached to a player.
    public override void InitializeOnPlayer(ShPlayer player)
    {
        base.InitializeOnPlayer(player);
        lightSource.enabled = true;
    }
}
