/// <summary>
/// Byte ids for progress kinds: process, bomb, repair and lockpick.
/// </summary>
public static class ProgressIndex {
	public const byte Process = 0;
    public const byte Bomb = 1;
    public const byte Repair = 2;
    public const byte Lockpick = 3;
}
