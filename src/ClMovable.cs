/*
 * Client behaviour for a movable entity: it starts the subclass's MoveEffects coroutine on enable,
 * applies received health by dying or storing the value, and plays a horn, telling the server when
 * the local main player is the controller.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public abstract class ClMovable : ClPhysical
{
	[SerializeField]
	protected ShMovable movable;
	[SerializeField]
	protected AudioSource horn;

	public abstract IEnumerator MoveEffects();

	public abstract void PlayHitEffect(RaycastHit hit, bool unarmored);

	public void PlayHorn()
	{
		if (this.horn && !this.horn.isPlaying)
		{
			this.horn.Play();
			ShPlayer shPlayer = this.movable.ActiveController();
			if (shPlayer && shPlayer.clPlayer.isMain)
			{
				clManager.SendToServer(Channel.Reliable, MessageTypes.Horn);
			}
		}
	}

	public virtual void ClUpdateHealth(float newHealth, bool activate)
	{
		// Activation always triggers death at zero or less health; otherwise an entity that is
		// already dead only has its health stored.
		if (newHealth <= 0f && (activate || !this.movable.IsDead()))
		{
			this.movable.ShDie();
		}
		else
		{
			this.movable.health = newHealth;
		}
	}

	public override void ClActivateEntity(NetworkReader reader)
	{
		base.ClActivateEntity(reader);
		this.ClUpdateHealth(reader.ReadSingle(), true);
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		base.StartCoroutine(this.MoveEffects());
	}
}
