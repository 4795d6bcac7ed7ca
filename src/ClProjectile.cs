/// <summary>
/// Client projectile component with no behavior beyond its usable base.
/// </summary>
public class ClProjectile : ClUsable {
}
