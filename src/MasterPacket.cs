/// <summary>
/// Byte ids for the info and player count messages.
/// </summary>
public static class MasterPacket {
    public const byte Info = 0;
    public const byte PlayerCount = 1;
}
