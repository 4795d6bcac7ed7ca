/// <summary>
/// On Initialize, caches the Place its paired door belongs to.
/// </summary>
public class SvEntrance : SvDoor
{
    [System.NonSerialized]
    public Place place;

    public override void Initialize()
    {
        place = other.GetPlace();

        base.Initialize();
    }
}
