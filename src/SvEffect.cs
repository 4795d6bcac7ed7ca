/// <summary>
/// Applies EffectRadius with effectIndex and radius when destroyed, then base cleanup.
/// </summary>
public class SvEffect : SvThrown
{
    public byte effectIndex;
    public float radius;

    public override void Destroy()
    {
        EffectRadius(effectIndex, radius);

        base.Destroy();
    }
}
