/// <summary>
/// Button states covering ownership, trade availability and equip status.
/// </summary>
public enum ButtonType {
	Mine, Others, Sellable, Buyable, Disabled, Unequipped, Equipped
}
