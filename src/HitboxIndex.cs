/// <summary>
/// Integer hitbox ids: zero for the body and one for the head.
/// </summary>
public static class HitboxIndex{
	public const int Body = 0;
	public const int Head = 1;
}
