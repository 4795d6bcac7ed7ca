/// <summary>
/// Behaves exactly as ClExplosion and adds nothing of its own.
/// </summary>
public class ClContact : ClExplosion
{
}
