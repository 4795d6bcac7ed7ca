/// <summary>
/// Server wearable component, adding nothing to the server item base.
/// </summary>
public class SvWearable : SvItem {
}
