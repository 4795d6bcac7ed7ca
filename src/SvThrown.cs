/// <summary>
/// On destroy, first removes itself from its thrower's thrown list.
/// </summary>
public class SvThrown : SvPhysical
{
    public override void Destroy()
    {
        if (thrower)
        {
            thrower.svPlayer.thrown.Remove(entity.ID);
        }

        base.Destroy();
    }
}
