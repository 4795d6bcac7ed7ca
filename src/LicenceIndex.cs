/// <summary>
/// Byte ids for the gun, driver's and pilot's licences.
/// </summary>
public static class LicenceIndex {
    public const byte Gun = 0;
    public const byte Drivers = 1;
    public const byte Pilots = 2;
}
