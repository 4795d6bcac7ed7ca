/// <summary>
/// Byte widths of serialized values: four for ints and floats, one for a byte, eight for a double.
/// </summary>
public static class Sizes {
	public const int Time = 4;
	public const int ID = 4;
	public const int Index = 4;
	public const int Count = 4;
	public const int Value = 4;
	public const int Byte = 1;
	public const int Float = 4;
	public const int Double = 8;
}
