using System;
using Xunit;

// Starts a server and clients on this machine and takes a client into the game, as a user does.
static class Play
{
    public static GameProcess Server(string dir) => new GameProcess(dir, "Game", "-batchmode");

    // Looks until the text shows (or gives up after about 15 s) and returns the last look.
    public static string Look(GameProcess game, string text)
    {
        for (int i = 0; ; i++)
        {
            string look = game.Run("look");
            if (look.Contains(text) || i == 30) return look;
            game.Run("wait 0.5");
        }
    }

    // A client at the login menu of the local server (retried while the server starts). Clients that run at
    // the same time need their own dirs: they would share one PlayerPrefs file.
    public static GameProcess Client(string dir)
    {
        var client = new GameProcess(dir, "Game");
        for (int i = 0; i < 120; i++, client.Run("wait 0.25"))
        {
            string look = client.Run("look");
            if (look.Contains("[Button] registerButton")) return client;
            if (look.Contains("[Button] Multiplayer")) client.Run("click Multiplayer");
            if (look.Contains("[Button] Localhost")) client.Run("click Localhost");
        }
        throw new TimeoutException("no login menu");
    }

    // Registers a new player from the login menu; returns the look once the HUD shows.
    public static string Register(GameProcess client, string name, string password = "secret")
    {
        client.Run("click Register");
        Look(client, "NextSkin");
        client.Run("type usernameField " + name);
        client.Run("type passwordField " + password);
        client.Run("click Confirm");
        string look = Look(client, "clockText");
        Assert.Contains("clockText", look);
        return look;
    }
}
