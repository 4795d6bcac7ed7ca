/// <summary>
/// Hand poses, ranging from none and surrender through the weapon grips to phone.
/// </summary>
public enum Grip {
    None, Surrender, Restrained, Pistol, Rifle, Shotgun, TwoHand, Phone
}
