/// <summary>
/// Unity layer numbers, which range from 0 to 31 at most. MaskIndex holds the matching bit masks,
/// each being 1 shifted left by its layer number.
/// </summary>
public static class LayerIndex{
	public const int defaultLayer = 0;
	public const int junctionLayer = 1;
	public const int firstPersonLayer = 2;
	public const int UILayer = 5;
	public const int onlyRaycastLayer = 8;
	public const int playerLayer = 9;
	public const int physicalLayer = 10;
	public const int simpleLayer = 11;
	public const int mapLayer = 12;
	public const int propLayer = 13;
    public const int shieldLayer = 14;
}
