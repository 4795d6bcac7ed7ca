using System;
using System.Globalization;
using System.Text.RegularExpressions;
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

    // Clicks an item row by its name (the item's sort index) and then one of its actions.
    public static void Item(GameProcess p, string row, string action)
    {
        Play.Look(p, char.IsDigit(row[0]) ? "[Button] " + row + " " : "\"" + row + "\"");
        p.Run("click " + row);
        Play.Look(p, "\"" + action + "\"");
        p.Run("click " + action);
    }

    // Walks slowly forwards from the spawn, to about a metre in front of the other player.
    public static void Ahead(GameProcess p)
    {
        p.Run("hold LeftAlt");
        Walk(p, 0.3f);
        p.Run("release LeftAlt");
        p.Run("wait 0.5");
    }

    // Walks straight ahead for the given seconds (5 m a second, and a few tenths of a metre). The three lines go at once, so
    // the walk's length does not hang on how soon the test answers the game's echoes.
    public static void Walk(GameProcess p, float seconds)
    {
        p.Send("hold W");
        p.Send("wait " + seconds.ToString(CultureInfo.InvariantCulture));
        p.Run("release W");
    }

    // Reads the HUD's health about twice a second until it passes the test (at most 30 times); returns the last one.
    public static float Hp(GameProcess p, Func<float, bool> until)
    {
        for (int i = 0; ; i++)
        {
            float hp = float.Parse(Regex.Match(p.Run("look"), "HP \"(-?[0-9.]+)\"").Groups[1].Value, CultureInfo.InvariantCulture);
            if (until(hp) || i == 30) return hp;
            p.Run("wait 0.5");
        }
    }
}
