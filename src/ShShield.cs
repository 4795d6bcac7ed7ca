/*
 * Gives the holding player a box collider on the shield layer that follows the player's rotation
 * transform, removed when the item is destroyed.
 */
using UnityEngine;

public class ShShield : ShEquipable
{
    private GameObject playerShield;

    // Initializes the shEquipable when attached to a player.
    public override void InitializeOnPlayer(ShPlayer player)
    {
        playerShield = new GameObject();
        playerShield.layer = LayerIndex.shieldLayer;
        // Set before parenting; SetParent with worldPositionStays false keeps this local -9 degree
        // pitch.
        playerShield.transform.localRotation = Quaternion.Euler(-9f, 0f, 0f);
        playerShield.transform.SetParent(player.GetRotationT(), false);
        player.shieldCollider = playerShield.AddComponent<BoxCollider>();
        BoxCollider collider = GetComponent<BoxCollider>();
        // The size comes from the item's own BoxCollider, and the center is fixed 1.75 units ahead
        // and slightly below.
        player.shieldCollider.size = collider.size;
        player.shieldCollider.center = new Vector3(0f, -0.18f, 1.75f);
        base.InitializeOnPlayer(player);
    }

    // Called when this shEquipable is destroyed.
    protected void OnDestroy()
    {
        if (playerShield)
        {
            Destroy(playerShield);
        }
    }
}
