/*
 * Runs bot behaviour as a set of states, each bound to one ShPlayer and an index by Initialize.
 * Each state has EnterTest, EnterState, UpdateState and ExitState. Overrides call the base version
 * first, and in UpdateState they stop as soon as the base returns false, so checks stack from
 * State through MovingState to the concrete class. States hand control to one another through
 * svPlayer.SetState with numeric or StateIndex values. They fall back to svPlayer.ResetAI when the
 * target or their conditions are lost, and timed states return to whatever state was current when
 * they were tested.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class State
{
	/// <summary>
	/// Number this state is registered under. StopState passes its own value back to SetState to
	/// re-enter itself, and TimedState uses the previous state's value to return to it.
	/// </summary>
	public int index;
	protected ShPlayer player;

	/// <summary>
	/// Binds the state to the player it drives; every other member reads player, so this must run
	/// before any of them.
	/// </summary>
	public void Initialize(ShPlayer player, int index)
	{
		this.player = player;
		this.index = index;
	}

	/// <summary>
	/// The base gate always passes; overrides combine it with their own checks.
	/// </summary>
	public virtual bool EnterTest()
	{
		return true;
	}

	public virtual void EnterState()
	{ }

	/// <summary>
	/// Shared per-tick step that makes a passenger look along its transport's forward direction. It
	/// always returns true; subclasses treat false from a base call as the state having ended.
	/// </summary>
	public virtual bool UpdateState()
	{		
		if (player.IsPassenger())
		{
			player.svPlayer.LookAt(player.curTransport.GetPositionT().forward);
		}
		
		return true;
	}

	public virtual void ExitState()
	{ }
}

#region Movement

public abstract class MovingState : State
{
	/// <summary>
	/// Set after one jump at a stuck check, so the next stuck check switches to state 1 instead of
	/// jumping again.
	/// </summary>
	bool jumped;
	Vector3 lastCheckPosition;
	float nextCheckTime;

	protected MovingState()
	{ }
	
	/// <summary>
	/// Starts a new 3-second window measured from the active movable's current position, which the
	/// stuck test compares against.
	/// </summary>
	void UpdateChecks()
	{
		ShMovable movable = player.ActiveMovable();
		lastCheckPosition = movable.GetPosition();
		nextCheckTime = Time.time + 3.0f;
	}

	public override void EnterState()
	{
		// With no active movable, the player is taken out of its transport before movement starts.
		if (!player.ActiveMovable())
			player.svPlayer.SvExitTransport();

		jumped = false;
		UpdateChecks();
	}
	
	public override bool UpdateState()
	{
		if (base.UpdateState())
		{
			ShMovable movable = player.ActiveMovable();
			if (!movable)
			{
				player.svPlayer.SvExitTransport();
				return true;
			}
		
			// Stuck test, run every 3 seconds. If the player is alive, pushing forward (input.x
			// over 0.1) and the movable's SquareDistance to the last checked position is below 1,
			// an on-foot player jumps the first time. A second failure, or any failure in a
			// transport, switches to state 1 and ends this state. Any progress clears jumped.
			if (Time.time > nextCheckTime)
			{
				if (!player.IsDead() && player.input.x > 0.1f &&
				    movable.SquareDistance(lastCheckPosition) < 1f)
				{
					if (!jumped && !player.curTransport)
					{
						player.svPlayer.SvJump();
						jumped = true;
					} else
					{
						player.svPlayer.SetState(1);
						return false;
					}
				} else
				{
					jumped = false;
				}
				
				UpdateChecks();
			}
			
			return true;
		}
		
		return false;
	}

	public override void ExitState()
	{
		// Leaves the player with no lingering movement input after any moving state.
		player.ZeroInputs();
	}
}

public abstract class CloseDistanceState : MovingState
{
	protected CloseDistanceState()
	{ }
	
	/// <summary>
	/// Closing in also needs a valid target.
	/// </summary>
	public override bool EnterTest()
	{
		return base.EnterTest() && player.svPlayer.IsTargetValid();
	}
	
	public override void EnterState()
	{
		base.EnterState();
		player.mode = MoveMode.Normal;
	}
	
	public override bool UpdateState()
	{
		if (base.UpdateState())
		{
			if (!player.svPlayer.IsTargetValid())
			{
				player.svPlayer.ResetAI();
				return false;
			}
			
			ShHitscan hitscan = player.curEquipable as ShHitscan;
			if (hitscan)
			{
				// Holds position a little inside weapon reach. Example: range 30 and pathfindRange
				// 50 give target 28. At distance 33 forward input is (33-28)*0.2 = 1, at 28 it is
				// 0, and at 25 it is -0.6, so the bot backs off. Sideways input drifts with Perlin
				// noise shifted by 0.5 and seeded by the player ID.
				float target = Mathf.Min(hitscan.range, player.svPlayer.pathfindRange) - 2;
				player.TrySetInput(Mathf.Clamp((player.Distance(player.svPlayer.targetEntity) - target) * 0.2f, -1, 1), Mathf.PerlinNoise(Time.time * 0.25f, player.ID) - 0.5f);
			} else
			{
				// Without a hitscan equipable there is no range to keep, so the AI resets.
				player.svPlayer.ResetAI();
				return false;
			}
			
			return true;
		}
		
		return false;
	}

	public override void ExitState()
	{
		base.ExitState();
		// Restores the slow mode that EnterState raised to Normal.
		player.mode = MoveMode.Slow;
	}
}

public class WaypointState : MovingState
{
	public override void EnterState()
	{
		base.EnterState();
		// Paths to the waypoint network only when the player is not already on it.
		if (!player.svPlayer.onWaypoints)
			player.svPlayer.GetPathToWaypoints();
	}

	public override bool UpdateState()
	{
		if (base.UpdateState())
		{
			if (player.svPlayer.onWaypoints)
			{
				player.ActiveMovable().svMovable.MoveWaypointPath();
			} else
			{
				// Once the nav path is finished, later ticks follow the waypoint path instead.
				if (!player.ActiveMovable().svMovable.MoveNavPath())
					player.svPlayer.onWaypoints = true;
			}
			
			return true;
		}
		
		return false;
	}

	public override void ExitState()
	{
		base.ExitState();
		// onWaypoints is kept while svPlayer.preFrame is set. Otherwise it is cleared, so the next
		// entry paths back to the waypoints.
		if (!player.svPlayer.preFrame)
			player.svPlayer.onWaypoints = false;
	}
}

public abstract class NavmeshState : MovingState
{
	protected abstract void ReachedTarget();

	protected NavmeshState()
	{ }

	public override bool UpdateState()
	{
		if (base.UpdateState())
		{
			// MoveNavPath returning false means the path is done; the subclass decides what
			// follows, and this state ends.
			if (!player.ActiveMovable().svMovable.MoveNavPath())
			{
				ReachedTarget();
				return false;
			}
			return true;
		}
		
		return false;
	}
}

#endregion

public abstract class TimedState : State
{
	/// <summary>
	/// The state that was current when EnterTest ran; it is restored when the timer runs out.
	/// </summary>
	protected State previousState;
	float exitTime;
	/// <summary>
	/// Seconds the state lasts. Subclasses set it before calling base EnterState, because that is
	/// where it is read.
	/// </summary>
	protected float runTime = 1f;

	protected TimedState()
	{ }
	
	public override bool EnterTest()
	{
		// Captures the current state at test time, before this state becomes current.
		previousState = player.svPlayer.currentState;
		return true;
	}
	
	public override void EnterState()
	{
		exitTime = Time.time + runTime;
	}

	public override bool UpdateState()
	{
		if (base.UpdateState())
		{
			if (Time.time > exitTime)
			{
				// After the timer, the previous state is restored by its index; if that state
				// refuses, the AI resets.
				if (!player.svPlayer.SetState(previousState.index))
				{
					player.svPlayer.ResetAI();
				}
				return false;
			}

			return true;
		}
		
		return false;
	}
}

public class UnstuckState : TimedState
{
	public UnstuckState()
	{ }

	public override void EnterState()
	{
		// Runtime is set before base.EnterState because the base computes exitTime from it.
		runTime = 1f;
		// One second of full reverse with random steering.
		player.TrySetInput(-1f, UnityEngine.Random.Range(-1.0f, 1.0f));
		base.EnterState();
	}

	public override void ExitState()
	{
		player.ZeroInputs();
	}
}

public class PullOverState : TimedState
{
	public PullOverState()
	{ }

	public override void EnterState()
	{
		// Three seconds of half input forward and half negative steering.
		runTime = 3f;
		player.TrySetInput(0.5f, -0.5f);
		base.EnterState();
	}

	public override void ExitState()
	{
		player.ZeroInputs();
	}
}

public class FreezeState : State
{
	float stopFreezeTime;

	public FreezeState()
	{ }
	
	public override void EnterState()
	{
		// Freezes for at least 8 seconds, out of any transport and holding the surrender
		// equipable.
		stopFreezeTime = Time.time + 8f;
		player.svPlayer.SvExitTransport();
		player.svPlayer.SvSetEquipable(player.manager.surrender.index);
	}

	public override bool UpdateState()
	{
		if (base.UpdateState())
		{
			// Release needs both the timer to pass and no viewers left, so a watched bot stays
			// frozen.
			if (Time.time > stopFreezeTime && player.viewers.Count == 0)
			{
				player.svPlayer.ResetAI();
				return false;
			}
			return true;
		}
		
		return false;
	}
}

public class RestrainedState : State
{
	float stopRestrainTime;

	public RestrainedState()
	{ }
	
	public override void EnterState()
	{
		// The restraint ends after a random 60 to 180 seconds.
		stopRestrainTime = Time.time + UnityEngine.Random.Range(60f, 180f);
	}
	
	public override bool UpdateState()
	{
		if (base.UpdateState())
		{
			// If freed by other means, the AI resets straight away.
			if (!player.IsRestrained())
			{
				player.svPlayer.ResetAI();
				return false;
			}

			if (Time.time >= stopRestrainTime)
			{
				// When the timer runs out, the bot switches to hands before resetting.
				player.svPlayer.SvSetEquipable(player.manager.hands.index);

				player.svPlayer.ResetAI();
				return false;
			}
			
			return true;
		}
		
		return false;
	}
}

public class FleeState : WaypointState
{
	float stopFleeTime;

	public FleeState()
	{ }
	
	public override void EnterState()
	{
		base.EnterState();
		// Flees at Fast speed for 10 seconds using WaypointState movement, then resets.
		stopFleeTime = Time.time + 10f;
		player.mode = MoveMode.Fast;
	}
	
	public override bool UpdateState()
	{
		if (base.UpdateState())
		{
			if (Time.time > stopFleeTime)
			{
				player.svPlayer.ResetAI();
				return false;
			}
			
			return true;
		}
		
		return false;
	}

	public override void ExitState()
	{
		base.ExitState();
		player.mode = MoveMode.Slow;
	}
}

public class StopState : MovingState
{
	/// <summary>
	/// True when no walk back is needed, or when the walk back has finished.
	/// </summary>
	bool onOrigin;

	public StopState()
	{ }

	public override void EnterState()
	{
		base.EnterState();
		// When off origin under a different parent, the player is reset to its original placement
		// outright. Under the same parent it paths to originalPosition, and onOrigin stays true if
		// no path is found.
		if (player.svPlayer.IsOffOrigin())
		{
			if (player.GetParent() != player.originalParent)
			{
				player.svPlayer.ResetOriginal();
				onOrigin = true;
			} else
			{
				onOrigin = !player.svPlayer.GetPath(player.originalPosition);
			}
		} else
		{
			onOrigin = true;
		}
	}
	
	public override bool UpdateState()
	{
		if (base.UpdateState())
		{
			if (onOrigin)
			{
				// Drifting off origin again re-enters this state through its own index, which
				// reruns EnterState and starts a new walk back.
				if (player.svPlayer.IsOffOrigin())
				{
					player.svPlayer.SetState(index);
					return false;
				}
				// At origin, the bot faces its original rotation.
				player.svPlayer.LookAt(player.originalRotation);
			} else
			{
				// When the walk is finished, inputs are cleared and the bot holds at origin.
				if (!player.ActiveMovable().svMovable.MoveNavPath())
				{
					player.ZeroInputs();
					onOrigin = true;
				}
			}

			return true;
		}
		
		return false;
	}
}

public class DriveState : WaypointState
{
	public DriveState()
	{ }

	public override bool UpdateState()
	{
		if (base.UpdateState())
		{
			// A dead transport makes the driver leave it, which ends driving.
			if (player.curTransport.IsDead())
			{
				player.svPlayer.SvExitTransport();
				return false;
			}

			return true;
		}
		
		return false;
	}
}

public class AttackState : CloseDistanceState
{
	/// <summary>
	/// Aim error on each axis, as a fraction of the distance to the target.
	/// </summary>
	float aimOffset = 0.25f;

	public AttackState()
	{ }

	public override void EnterState()
	{
		base.EnterState();
		// Picks the best weapon on entry. Out of range, it hands over to ChaseAttack. In range, it
		// leaves any transport and, with a gun and a working stance, crouches one time in four.
		player.svPlayer.SvSetEquipable(player.svPlayer.GetBestWeapon());
		if (!player.svPlayer.TargetInRange())
		{
			player.svPlayer.SetState(StateIndex.ChaseAttack);
		} else
		{
			player.svPlayer.SvExitTransport();
			
			if (player.stance.functional && player.curEquipable is ShGun && UnityEngine.Random.value < 0.25f)
			{
				player.svPlayer.SvSetStance(StanceIndex.Crouch);
			}
		}
	}
	
	public override bool UpdateState()
	{
		if (base.UpdateState())
		{
			if (!player.svPlayer.TargetInRange())
			{
				player.svPlayer.SetState(StateIndex.ChaseAttack);
				return false;
			}

			// With no ammo for the held item, it picks the best weapon again instead of firing.
			if (!player.HaveAmmo(player.curEquipable))
			{
				player.svPlayer.SvSetEquipable(player.svPlayer.GetBestWeapon());
			} else
			{
				Vector3 direction = player.svPlayer.targetEntity.GetOrigin() - player.GetOrigin();
				float dis = direction.magnitude;
				
				Vector3 offset = new Vector3(UnityEngine.Random.Range(-aimOffset, aimOffset), UnityEngine.Random.Range(-aimOffset, aimOffset), UnityEngine.Random.Range(-aimOffset, aimOffset));
				// The offset scales with distance, so the spread is a fixed angle: at 20 units
				// each axis is off by up to 5.
				offset *= dis;
				
				player.svPlayer.LookAt(direction + offset);

				ShGun gun = player.curEquipable as ShGun;
				// With an empty clip it reloads if it can and skips firing this tick.
				if (gun && gun.currentClip == 0)
				{
					if (gun.CanReload())
					{
						player.svPlayer.SvReload();
					}
				} else if (player.curEquipable.CanUse())
				{
					// Fires only when facing within 500/dis degrees of the target, for example 50
					// degrees at 10 units and 10 degrees at 50. Guns also need recoilFactor under
					// 1 + 0.5/dis, which is 1.05 at 10 units.
					if (Vector3.Angle(player.GetRotationT().forward, direction) < 500.0f / dis)
					{
						if (!gun || gun.recoilFactor < 1.0f + 0.5f / dis)
							player.svPlayer.SvFire();
					}
				}
			}

			return true;
		}
		
		return false;
	}

	public override void ExitState()
	{
		base.ExitState();
		// Undoes the crouch that EnterState may have set.
		if (player.GetStanceIndex() == StanceIndex.Crouch)
			player.svPlayer.SvSetStance(StanceIndex.Stand);
	}
}

public abstract class ChaseState : NavmeshState
{
	/// <summary>
	/// Where the target was when the current path was made.
	/// </summary>
	Vector3 initialPosition;

	protected ChaseState()
	{ }
	
	public override bool EnterTest() { return base.EnterTest() && player.svPlayer.IsTargetValid(); }
	
	public override void EnterState()
	{
		base.EnterState();
		initialPosition = player.svPlayer.targetEntity.GetPosition();
		player.mode = MoveMode.Normal;

		// In a transport the siren runs during the chase; ExitState turns it off if the player is
		// driving.
		if (player.curTransport)
			player.svPlayer.SvSetSiren(true);
		
		player.svPlayer.GetPath(initialPosition);
	}
	
	public override bool UpdateState()
	{
		if (base.UpdateState())
		{
			if (!player.svPlayer.IsTargetValid())
			{
				player.svPlayer.ResetAI();
				return false;
			}

			ShEntity target = player.svPlayer.targetEntity;
			
			// player or entity moved far away from the pathfinding target position
			if (target.Distance(initialPosition) > player.svPlayer.pathfindRange && player.CanSeeEntity(target))
			{
				// The chase re-paths only when the target is both visible and beyond pathfindRange
				// from the last goal. GetPath's result decides whether the chase continues.
				initialPosition = target.GetPosition();
				return player.svPlayer.GetPath(initialPosition);
			}
			
			return true;
		}
		
		return false;
	}

	public override void ExitState()
	{
		base.ExitState();
		player.mode = MoveMode.Slow;
		if (player.IsDriving())
			player.svPlayer.SvSetSiren(false);
	}

	protected override void ReachedTarget()
	{
		// Reaching the end of the path before the subclass hands off switches to state 9.
		player.svPlayer.SetState(9);
	}
}

public class ChaseAttack : ChaseState
{
	public ChaseAttack() : base()
	{ }

	public override bool UpdateState()
	{
		if (base.UpdateState())
		{
			// Within range, switches to state 10.
			if (player.svPlayer.TargetInRange())
			{
				player.svPlayer.SetState(10);
				return false;
			}

			return true;
		}
		
		return false;
	}
}

public class RobState : CloseDistanceState
{
	float stopTime;

	public RobState()
	{ }

	public override void EnterState()
	{
		base.EnterState();
		// Allows six seconds for the target to surrender before switching to state 10.
		stopTime = Time.time + 6;
		if (!player.svPlayer.TargetInRange())
		{
			// Out of range at entry, switches to state 13.
			player.svPlayer.SetState(13);
		} else
		{
			player.svPlayer.SvExitTransport();
			player.svPlayer.SvHandsUp(player.svPlayer.targetEntity.ID);
		}
	}
	
	public override bool UpdateState()
	{
		if (base.UpdateState())
		{
			if (!player.svPlayer.TargetInRange())
			{
				player.svPlayer.SetState(13);
				return false;
			}
			
			Vector3 direction = player.svPlayer.targetEntity.GetOrigin() - player.GetOrigin();
			player.svPlayer.LookAt(direction);
			
			ShPlayer target = player.svPlayer.targetEntity as ShPlayer;
			// Robbery happens once the target player holds the surrender equipable and is not in
			// the middle of switching items.
			if (target && target.curEquipable.index == player.manager.surrender.index
				&& !target.switching)
			{
				// The items are copied out first, so the loop walks a snapshot that TransferItem's
				// changes to myItems cannot disturb.
				InventoryItem[] items = new InventoryItem[target.myItems.Count];
				target.myItems.Values.CopyTo(items, 0);
				foreach (InventoryItem invItem in items)
				{
					// Each stack has a one-in-four chance to be taken. The amount comes from an
					// int Random.Range whose upper end is excluded, so a stack of 5 loses 1 to 4.
					if (UnityEngine.Random.value < 0.25f)
					{
						int transferCount = UnityEngine.Random.Range(1, invItem.count);
						target.TransferItem(DeltaInv.RemoveFromMe, invItem.item.index, transferCount, true);
						player.TransferItem(DeltaInv.AddToMe, invItem.item.index, transferCount, true);
					}
				}
				
				// The crime is recorded and the AI resets after one robbery attempt, whether or
				// not any item moved.
				player.svPlayer.SvAddCrime(CrimeIndex.Robbery, target);
				player.svPlayer.ResetAI();
				return false;
			}

			if (Time.time > stopTime)
			{
				player.svPlayer.SetState(10);
				return false;
			}

			return true;
		}
		
		return false;
	}
}

public class ChaseRob : ChaseState
{
	public ChaseRob()
	{ }
	
	public override bool UpdateState()
	{
		if (base.UpdateState())
		{
			// In range, switches to state 12.
			if (player.svPlayer.TargetInRange())
			{
				player.svPlayer.SetState(12);
				return false;
			}
			
			return true;
		}
		
		return false;
	}
}

public class FreeState : CloseDistanceState
{
	public FreeState()
	{ }

	public override void EnterState()
	{
		base.EnterState();
		if (!player.svPlayer.TargetInRange())
		{
			// Out of range, switches to state 15. In range, it frees the target and resets, so
			// this state does all its work on entry.
			player.svPlayer.SetState(15);
		} else
		{
			player.svPlayer.SvFree(player.svPlayer.targetEntity.ID);
			player.svPlayer.ResetAI();
		}
	}
}

public class ChaseFree : ChaseState
{
	public ChaseFree()
	{ }
	
	public override bool UpdateState()
	{
		if (base.UpdateState())
		{
			if (player.svPlayer.TargetInRange())
			{
				player.svPlayer.SetState(14);
				return false;
			}

			ShPlayer target = player.svPlayer.targetEntity as ShPlayer;
			// Stops chasing once the target player is no longer restrained.
			if (target && !target.IsRestrained())
			{
				player.svPlayer.ResetAI();
				return false;
			}
			
			return true;
		}
		
		return false;
	}
}

public class ReviveState : CloseDistanceState
{
	public ReviveState()
	{ }
	
	public override void EnterState()
	{
		base.EnterState();
		// Equips the defibrillator first; out of range, switches to state 17.
		player.svPlayer.SvSetEquipable(player.manager.defibrillator.index);
		if (!player.svPlayer.TargetInRange())
		{
			player.svPlayer.SetState(17);
		} else
		{
			player.svPlayer.SvExitTransport();
		}
	}
	
	public override bool UpdateState()
	{
		if (base.UpdateState())
		{
			// Keeps using the defibrillator only while it is held and the target player is knocked
			// out. Every other case falls through to ResetAI and ends the state.
			if (player.curEquipable.index == player.manager.defibrillator.index)
			{
				ShPlayer target = player.svPlayer.targetEntity as ShPlayer;
				if (target && target.GetStanceIndex() == StanceIndex.KnockedOut)
				{
					if (!player.svPlayer.TargetInRange())
					{
						player.svPlayer.SetState(17);
						return false;
					}

					Vector3 direction = target.GetOrigin() - player.GetOrigin();
					player.svPlayer.LookAt(direction);

					if (player.curEquipable.CanUse())
						player.svPlayer.SvFire();
					return true;
				}
			}

			player.svPlayer.ResetAI();
		}
		
		return false;
	}
}

public class ChaseRevive : ChaseState
{
	public ChaseRevive()
	{ }
	
	public override bool UpdateState()
	{
		if (base.UpdateState())
		{
			if (player.svPlayer.TargetInRange())
			{
				player.svPlayer.SetState(16);
				return false;
			}
			
			return true;
		}
		
		return false;
	}
}

public class ExtinguishState : CloseDistanceState
{
	public ExtinguishState()
	{ }
	
	public override void EnterState()
	{
		base.EnterState();
		// Equips the extinguisher first; out of range, switches to state 19.
		player.svPlayer.SvSetEquipable(player.manager.extinguisher.index);
		if (!player.svPlayer.TargetInRange())
		{
			player.svPlayer.SetState(19);
		} else
		{
			player.svPlayer.SvExitTransport();
		}
	}
	
	public override bool UpdateState()
	{
		if (base.UpdateState())
		{
			// Keeps spraying while the extinguisher is held and the target is in range; without
			// it, the AI resets.
			if (player.curEquipable.index == player.manager.extinguisher.index)
			{
				if (!player.svPlayer.TargetInRange())
				{
					player.svPlayer.SetState(19);
					return false;
				}
				
				Vector3 direction = player.svPlayer.targetEntity.GetOrigin() - player.GetOrigin();
				player.svPlayer.LookAt(direction);
				
				if (player.curEquipable.CanUse())
					player.svPlayer.SvFire();
				return true;
			}
			
			player.svPlayer.ResetAI();
		}
		
		return false;
	}
}

public class ChaseExtinguish : ChaseState
{
	public ChaseExtinguish()
	{ }
	
	public override bool UpdateState()
	{
		if (base.UpdateState())
		{
			if (player.svPlayer.TargetInRange())
			{
				player.svPlayer.SetState(18);
				return false;
			}
			
			return true;
		}
		
		return false;
	}
}

public class WaitState : State
{
	float waitTime;

	public WaitState()
	{ }

	public override void EnterState()
	{
		// Waits up to 5 seconds for the target to come into sight.
		waitTime = Time.time + 5;
	}
	
	public override bool UpdateState()
	{
		if (base.UpdateState())
		{
			if (!player.svPlayer.IsTargetValid() || Time.time > waitTime)
			{
				player.svPlayer.ResetAI();
				return false;
			}
			
			// Seeing the target switches to state 10.
			if (player.CanSeeEntity(player.svPlayer.targetEntity))
			{
				player.svPlayer.SetState(10);
				return false;
			}
			
			return true;
		}
		
		return false;
	}
}
