/// <summary>
/// Byte ids for two player effects: intoxicated and flashed.
/// </summary>
public static class EffectIndex {
	public const byte Intoxicated = 0;
	public const byte Flashed = 1;
}
