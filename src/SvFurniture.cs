/// <summary>
/// Server furniture component adding nothing beyond the placeable server base.
/// </summary>
public class SvFurniture : SvPlaceable {
}
