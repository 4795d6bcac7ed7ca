/*
 * Job roles attached to a player. Each Job holds its player, its JobInfo and its index, and
 * subclasses override hooks that the server and client call. ServerCoroutine is the periodic AI
 * tick: serverside players roll a chance and, when free, search for a target suited to the role.
 * ResetJobAI chooses the AI state to fall back to, while SetJobServer and RemoveJobServer run when
 * the role is assigned or removed. Initialize must run before any hook, since every hook reads
 * player or info.
 */
using UnityEngine;
using UnityEngine.UI;

public class Job
{
    protected ShPlayer player;

    public JobInfo info;
    public byte jobIndex;

    public void Initialize(ShPlayer player, JobInfo info, byte jobIndex)
    {
        this.player = player;
        this.info = info;
        this.jobIndex = jobIndex;
    }

    public virtual void ServerCoroutine()
    {
    }

    /// <summary>
    /// Shows the role name and its description as two separate game messages.
    /// </summary>
    public virtual void SetJobClient()
    {
        player.manager.clManager.ShowGameMessage("New Role: " + info.jobName);
        player.manager.clManager.ShowGameMessage(info.jobDescription);
    }

    public virtual void SetJobServer()
    {
    }

    public virtual void RemoveJobServer()
    {
    }

    public virtual float GetSpawnRate()
    {
        return info.spawnRate;
    }

    /// <summary>
    /// A stopped AI waits; any other AI goes idle.
    /// </summary>
    public virtual void ResetJobAI()
    {
        if (player.svPlayer.stop)
        {
            player.svPlayer.SetState(StateIndex.Stop);
        }
        else
        {
            player.svPlayer.SetState(StateIndex.Idle);
        }
    }

    /// <summary>
    /// Points the AI at the player that spawned it. This requires the spawner to be outside, wanted
    /// at or above attackLevel and within visible range, and to pass a random roll; with
    /// wantedNormalized 0.3, the roll passes about 30% of the time. Returns false if any check
    /// fails or SetState refuses ChaseAttack; in that last case, targetEntity stays set.
    /// </summary>
    protected bool SetSpawnTarget()
    {
        ShPlayer target = player.svPlayer.spawner;

        if (target && target.IsOutside() && target.wantedLevel >= info.attackLevel && Random.value < target.wantedNormalized && player.Distance(target) < player.manager.visibleRange)
        {
            player.svPlayer.targetEntity = target;
            
            if (player.svPlayer.SetState(StateIndex.ChaseAttack))
            {
                return true;
            }
        }
        return false;
    }
}

public class Citizen : Job
{
    public override void ServerCoroutine()
    {
        // About a 0.5% chance per tick, and only for an idle serverside citizen that can move.
        if (player.svPlayer.IsServerside() && Random.value < 0.005f && player.CanMove() && player.svPlayer.currentState.index == StateIndex.Idle)
        {
            player.svPlayer.TryFindInnocent();
        }
    }
}

public class Criminal : Job
{
    public override void ServerCoroutine()
    {
        // Twice the citizen's rate: 1% per tick, and only while the criminal is idle.
        if (player.svPlayer.IsServerside() && Random.value < 0.01f && player.CanMove() && player.svPlayer.currentState.index == StateIndex.Idle)
        {
            player.svPlayer.TryFindVictim();
        }
    }
}

public class Prisoner : Job
{
    /// <summary>
    /// Always idles, ignoring both the stop flag and the spawner.
    /// </summary>
    public override void ResetJobAI()
    {
        player.svPlayer.SetState(StateIndex.Idle);
    }
}

public class Police : Job
{
    public override void ServerCoroutine()
    {
        // Searching requires handcuffs in the inventory and no current target; it then runs at 20%
        // per tick.
        if (player.svPlayer.IsServerside() && Random.value < 0.2f && player.CanMove() && !player.IsRestrained() && !player.svPlayer.targetEntity && player.HasItem(player.manager.handcuffs.index))
        {
            player.svPlayer.TryFindCriminal();
        }
    }

    public override void ResetJobAI()
    {
        // Defending against the spawner takes priority over the default wait-or-idle choice.
        if (!SetSpawnTarget())
        {
            base.ResetJobAI();
        }
    }
}

public class Paramedic : Job
{
    public override void ServerCoroutine()
    {
        // Like police, but needs a defibrillator and searches at 10% per tick.
        if (player.svPlayer.IsServerside() && Random.value < 0.1f && player.CanMove() && !player.IsRestrained() && !player.svPlayer.targetEntity && player.HasItem(player.manager.defibrillator.index))
        {
            player.svPlayer.TryFindKnockedOut();
        }
    }

    public override void SetJobClient()
    {
        base.SetJobClient();
        // Starts a coroutine on the player, because Job itself is not a MonoBehaviour.
        player.StartCoroutine(player.clPlayer.UpdateInjured());
    }
}

public class Firefighter : Job
{
    public override void ServerCoroutine()
    {
        // Needs an extinguisher and searches at 10% per tick.
        if (player.svPlayer.IsServerside() && Random.value < 0.1f && player.CanMove() && !player.IsRestrained() && !player.svPlayer.targetEntity && player.HasItem(player.manager.extinguisher.index))
        {
            player.svPlayer.TryFindFire();
        }
    }

    public override void SetJobClient()
    {
        base.SetJobClient();
        player.StartCoroutine(player.clPlayer.UpdateFires());
    }
}

public class Mayor : Job
{
    ShPlayer targetPlayer;

    /// <summary>
    /// The server holds a single mayor slot, so assigning a new mayor overwrites the previous one.
    /// </summary>
    public override void SetJobServer()
    {
        player.manager.svManager.mayor = player;
    }

    public override void RemoveJobServer()
    {
        // Clears the slot unconditionally, even if another player has taken it since.
        player.manager.svManager.mayor = null;
    }
}

/// <summary>
/// Role that hunts a randomly chosen player. SetTargetPlayer clears the old target, samples
/// candidates, and calls FoundTarget only when it succeeds. Subclasses define what happens on reset
/// and on success.
/// </summary>
public abstract class RandomTargetJob : Job
{
    [System.NonSerialized]
    public ShPlayer targetPlayer;

    public abstract void ResetTarget();

    protected abstract void FoundTarget();

    protected virtual bool ValidTarget(ShPlayer p)
    {
        // Null, inactive, dead, or wanted below attackLevel all count as invalid.
        return !(!p || !p.isActiveAndEnabled || p.IsDead() || p.wantedLevel < info.attackLevel);
    }

    private delegate ShPlayer GetRandomPlayer();

    protected virtual void SetTargetPlayer()
    {
        ResetTarget();
        GetRandomPlayer randomplayer;

        // With three or more players on the server, candidates come from the real-player draw;
        // otherwise they come from the AI draw.
        if (player.manager.svManager.players.Count >= 3)
        {
            randomplayer = player.svPlayer.svManager.GetRandomRealPlayer;
        }
        else
        {
            randomplayer = player.svPlayer.svManager.GetRandomAIPlayer;
        }

        // At most ten draws. A draw that is empty, returns this player, or fails validation is
        // skipped, so targetPlayer can stay null after the loop.
        for (var i = 10; i > 0; i--)
        {
            var newPlayer = randomplayer();

            if (newPlayer && newPlayer != player && ValidTarget(newPlayer))
            {
                targetPlayer = newPlayer;
                break;
            }
        }

        if (targetPlayer)
        {
            FoundTarget();
        }
    }

    public override void RemoveJobServer()
    {
        ResetTarget();
    }
}

public class SpecOps : RandomTargetJob
{
    /// <summary>
    /// Does nothing when there is no target; otherwise it removes the goal marker before dropping
    /// the target.
    /// </summary>
    public override void ResetTarget()
    {
        if (targetPlayer)
        {
            player.svPlayer.DestroyGoalMarker();
            targetPlayer = null;
        }
    }

    protected override void FoundTarget()
    {
        // Marks the target for the hunter and messages both sides.
        player.svPlayer.StartGoalMarker(targetPlayer);
        player.svPlayer.Send(SendTo.Self, Channel.Unsequenced, ClPacket.GameMessage, "Assassination target: " + targetPlayer.username);
        targetPlayer.svPlayer.Send(SendTo.Self, Channel.Unsequenced, ClPacket.GameMessage, "SpecOps dispatched!");
    }

    public override void ServerCoroutine()
    {
        // AI SpecOps hunt criminals like police. Player-run SpecOps get a new assassination target
        // whenever the current one is null or no longer valid.
        if (player.svPlayer.IsServerside())
        {
            if (Random.value < 0.2f && player.CanMove() && !player.IsRestrained() && !player.svPlayer.targetEntity)
            {
                player.svPlayer.TryFindCriminal();
            }
        }
        else if (!ValidTarget(targetPlayer))
        {
            SetTargetPlayer();
        }
    }

    public override void ResetJobAI()
    {
        // Same fallback as Police: defend against the spawner first, or else wait or idle.
        if (!SetSpawnTarget())
        {
            base.ResetJobAI();
        }
    }
}
