/// <summary>
/// Int job numbering without Prisoner, Mayor, DeliveryDriver or TaxiDriver, so it diverges from
/// JobIndex after Criminal.
/// </summary>
public static class RandomIndex {
    public const int Citizen = 0;
    public const int Criminal = 1;
    public const int Police = 2;
    public const int Paramedic = 3;
    public const int Firefighter = 4;
    public const int GangsterRed = 5;
    public const int GangsterGreen = 6;
    public const int GangsterBlue = 7;
    public const int SpecOps = 8;
}
