/*
 * Steers a networked rigidbody on clients toward the latest received pose. UpdateLatestState keeps
 * the previous state, derives lagFactor from the time gap between the two, and sets velocities
 * that reach the target in about one send interval. A coroutine started on enable snaps stale
 * remote bodies into place, and hard collisions play sounds.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class ClPhysical : ClDestroyable
{
	[SerializeField]
	protected ShPhysical physical;
	public AudioClip[] collisionClips;
	public AudioSource collisionSource;
	[NonSerialized]
	public NetState latestState;
	[NonSerialized]
	public NetState lastState;
	[NonSerialized]
	public float lagFactor = 1f;
	private Quaternion bad = new Quaternion(0f, 0f, 0f, -1f);

	public override void Initialize()
	{
		base.Initialize();
		this.latestState = this.lastState = new NetState(Time.time, this.physical);
		this.physical.positionRB.interpolation = RigidbodyInterpolation.Interpolate;
		// Drag is zeroed so velocities set from network states aren't damped between updates;
		// passing true restores the physical's original drag values.
		this.RealPhysicsActive(false);
	}

	public void RealPhysicsActive(bool setting)
	{
		if (setting)
		{
			this.physical.positionRB.drag = this.physical.originalDrag;
			this.physical.positionRB.angularDrag = this.physical.originalAngularDrag;
		}
		else
		{
			this.physical.positionRB.drag = 0f;
			this.physical.positionRB.angularDrag = 0f;
		}
	}

	protected void PositionVelocity()
	{
		// Velocity covers the gap in one send interval: a 2-unit gap at sendRate 10 and lagFactor
		// 1 gives 20 units/s, arriving after 0.1 s.
		this.physical.SetVelocity((this.latestState.position - this.physical.GetPosition()) * this.physical.sendRate * this.lagFactor);
	}

	protected void RotationVelocity()
	{
		Quaternion deltaRotation = this.latestState.rotation * Quaternion.Inverse(this.physical.GetRotation());
		if (deltaRotation != this.bad)
		{
			float angle;
			Vector3 axis;
			deltaRotation.ToAngleAxis(out angle, out axis);
			// Maps the 0 to 360 angle into -180 to 180 so the body turns the short way, e.g. 350
			// becomes -10.
			angle = Mathf.DeltaAngle(0f, angle);
			this.physical.SetAngularVelocity(axis * angle * Mathf.Deg2Rad * this.physical.sendRate * this.lagFactor);
		}
	}

	protected virtual void SetVelocities()
	{
		this.PositionVelocity();
		this.RotationVelocity();
	}

	public void UpdateLatestState(Vector3 position, Quaternion rotation)
	{
		this.lastState.Set(this.latestState);
		this.latestState.Set(Time.time, position, rotation, this.physical.GetStanceIndex());
		this.lagFactor = (this.latestState.timestamp - this.lastState.timestamp) * this.physical.sendRate;
		// lagFactor counts send intervals between the last two states; above 1.5 it is pulled back
		// near 1, so at sendRate 10 a 0.23 s gap gives 2.3, reduced to 1.3.
		if (this.lagFactor > 1.5f)
		{
			this.lagFactor -= Mathf.Round(this.lagFactor) - 1f;
		}
		this.SetVelocities();
	}

	protected virtual void OnEnable()
	{
		base.StartCoroutine(this.Resetter());
	}

	private IEnumerator Resetter()
	{
		WaitForSeconds delay = new WaitForSeconds(5f);
		for (;;)
		{
			yield return delay;
			// Every 5 s, a body not controlled by the local player that has gone over two send
			// intervals without a state is snapped to its latest pose.
			if (this.physical.ActiveController() != clManager.myPlayer && Time.time - this.latestState.timestamp > 2f / this.physical.sendRate)
			{
				this.physical.SetTransform(this.latestState.position, this.latestState.rotation, true);
			}
		}
	}

	public override void ClActivateEntity(NetworkReader reader)
	{
		base.ClActivateEntity(reader);
		this.ResetTransformAndStates(reader.ReadVector3(), reader.ReadQuaternion());
		this.physical.SetVelocity(reader.ReadVector3());
		this.physical.SetAngularVelocity(reader.ReadVector3());
	}

	protected void OnCollisionEnter(Collision collision)
	{
		if (!this.collisionSource || !base.isActiveAndEnabled)
		{
			return;
		}
		float impactSpeed = Vector3.Dot(collision.relativeVelocity, collision.contacts[0].normal);
		if (impactSpeed <= this.entity.manager.collisionDamageMinimum)
		{
			return;
		}
		impactSpeed -= this.entity.manager.collisionDamageMinimum;
		this.collisionSource.clip = this.collisionClips[UnityEngine.Random.Range(0, this.collisionClips.Length)];
		// Volume rises by 0.1 per unit above the threshold, so 5 units over gives 0.5.
		this.collisionSource.volume = impactSpeed * 0.1f;
		this.collisionSource.Play();
	}

	public override void ResetTransformAndStates(Vector3 position, Quaternion rotation)
	{
		base.ResetTransformAndStates(position, rotation);
		this.latestState.Set(Time.time, position, rotation, this.physical.GetStanceIndex());
		this.lastState.Set(this.latestState);
	}
}
