/// <summary>
/// Job groups. RestrictedArea exempts LawEnforcement from trespassing crimes.
/// </summary>
public enum GroupIndex {
	Citizen, Criminal, LawEnforcement
}
