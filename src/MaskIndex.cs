/// <summary>
/// Bit masks over LayerIndex layers, each single mask being 1 shifted by its layer. hardMask sums
/// default, physical and prop; hitscanMask adds player and onlyRaycast; allHitscanMask adds shield;
/// selfHitscanMask adds firstPerson.
/// </summary>
public static class MaskIndex {
	public const int defaultMask = 1;
    public const int junctionMask = 2;
    public const int firstPersonMask = 4;
	public const int onlyRaycastMask = 256;
    public const int playerMask = 512;
    public const int physicalMask = 1024;
	public const int propMask = 8192;
    public const int shieldMask = 16384;
	public const int hardMask = 9217;
	public const int hitscanMask = 9985;
	public const int allHitscanMask = 26369;
    public const int selfHitscanMask = 26373;
    /// <summary>
    /// Sums the junction, player and physical masks.
    /// </summary>
    public const int entityJunctionMask = 1538;
}
