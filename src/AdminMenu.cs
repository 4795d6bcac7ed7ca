/// <summary>
/// Admin menu whose single action asks the client to show the timescale menu.
/// </summary>
public class AdminMenu : Menu
{
    public void TimescaleMenu()
    {
        manager.clManager.ShowTimescaleMenu();
    }
}
