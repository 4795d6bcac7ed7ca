/// <summary>
/// Damage kinds, with Null first at zero. DamageType references these values.
/// </summary>
public enum DamageIndex {
	Null, Melee, Gun, Explosion, Collision, Stun
} 
