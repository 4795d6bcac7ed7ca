/// <summary>
/// Byte job ids, the type used by PlayerData.jobIndex and PhoneCall.jobIndex. RandomIndex numbers
/// jobs differently, so values from the two do not match.
/// </summary>
public static class JobIndex {
    public const byte Citizen = 0;
    public const byte Criminal = 1;
    public const byte Prisoner = 2;
    public const byte Police = 3;
    public const byte Paramedic = 4;
    public const byte Firefighter = 5;
    public const byte GangsterRed = 6;
    public const byte GangsterGreen = 7;
    public const byte GangsterBlue = 8;
    public const byte Mayor = 9;
    public const byte DeliveryDriver = 10;
    public const byte TaxiDriver = 11;
    public const byte SpecOps = 12;
}
