/// <summary>
/// Server safe entity with no members beyond its entity base.
/// </summary>
public class SvSafe : SvEntity {

}
