/* Server Projectile version */
public class SvProjectile : SvUsable {
}
