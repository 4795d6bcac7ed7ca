/// <summary>
/// Server placeable component with no behavior beyond its usable base.
/// </summary>
public class SvPlaceable : SvUsable {
}
