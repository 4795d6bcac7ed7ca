/*
 * Every 3 seconds after enable, deals 10 damage to each subscribed player who is farther from the
 * zone than the shared radius.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SvDeathZone : SvEntity
{
    public ShDeathZone deathZone;

    protected override void OnEnable()
    {
        base.OnEnable();
        StartCoroutine(DamageOutside());
    }

    private IEnumerator DamageOutside()
    {
        WaitForSeconds delay = new WaitForSeconds(3f);

        while (true)
        {
            yield return delay;

            foreach (ShPlayer player in subscribedPlayers)
            {
                // Uses the shared zone's current radius. With a radius of 1200, a player 1300 away
                // takes damage and one 1100 away does not.
                if (entity.Distance(player) > deathZone.radius)
                {
                    player.svPlayer.Damage(DamageIndex.Null, 10f, null, null);
                }
            }
        }
    }
}
