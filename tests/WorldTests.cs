/*
 * Runs one server and one or two registered clients, each client on its own temp directory, and
 * checks the world through key presses and look output. World sets this up, passes the clients and
 * the server directory to the test, and disposes every client that started, even when registration
 * or the test throws. Clock turns the HUD clock into minutes so that two clients' times can be
 * compared.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

// Registered players in the world: loading, HUD, pause, chat and the function keys.
public class WorldTests
{
    /// <summary>
    /// Gives each client its account name by index, so World can take at most two clients.
    /// </summary>
    static readonly string[] names = { "alice", "bob" };

    static void World(int clients, Action<GameProcess[], string> test)
    {
        string dir = GameProcess.TempDir();
        using (var server = Play.Server(dir))
        {
            var p = new GameProcess[clients];
            // An entry stays null until its client starts, and the finally block skips those
            // entries.
            try
            {
                for (int i = 0; i < clients; i++)
                {
                    p[i] = Play.Client(GameProcess.TempDir());
                    Play.Register(p[i], names[i]);
                }
                test(p, dir);
            }
            finally { foreach (var c in p) c?.Dispose(); }
        }
    }

    /// <summary>
    /// Reads the HUD clock HH:MM as minutes since midnight, so 23:59 gives 1439; fails if no clock
    /// is shown.
    /// </summary>
    static int Clock(string look)
    {
        Match m = Regex.Match(look, "clockText \"(\\d\\d):(\\d\\d)\"");
        Assert.True(m.Success);
        return int.Parse(m.Groups[1].Value) * 60 + int.Parse(m.Groups[2].Value);
    }

    [Fact]
    public void WorldLoadsWithPlayersHudAndServerClock()
    {
        World(2, (p, dir) =>
        {
            int minutes = Math.Abs(Clock(p[0].Run("look")) - Clock(p[1].Run("look")));
            // Takes the shorter way round the day, so 23:59 against 00:01 counts as 2 minutes, not
            // 1438.
            Assert.True(Math.Min(minutes, 1440 - minutes) <= 3, "clocks differ by " + minutes + " min");
            // Tab opens the player list, where both names show with the Citizen job.
            p[1].Run("key Tab");
            string look = Play.Look(p[1], "alice");
            Assert.Contains("[Text] nameLabel \"alice\"", look);
            Assert.Contains("[Text] nameLabel \"bob\"", look);
            Assert.Contains("[Text] jobLabel \"Citizen\"", look);
        });
    }

    // alice steps ahead and turns round: bob, who has not moved since he arrived, stands on the spawn for her too, also
    // after the 5 s in which her client resets what it has no news of (the NPCs 600 m away, once, to the world's origin).
    [Fact]
    public void PlayersWhoHaveNotMovedStandWhereTheServerHasThem()
    {
        World(2, (p, dir) =>
        {
            Play.Ahead(p[0]);
            p[0].Run("mouse 60 0");
            p[0].Run("wait 5");
            // Mouse2 opens the action menu of what she faces, and that menu has to offer Trade.
            p[0].Run("key Mouse2");
            Assert.Contains("\"Trade\"", Play.Look(p[0], "\"Trade\""));
        });
    }

    [Fact]
    public void PauseAndDisconnectRemovesTheAvatar()
    {
        World(2, (p, dir) =>
        {
            // Escape toggles the pause menu: it opens, closes, then opens again so that Disconnect
            // can be clicked.
            p[0].Run("key Escape");
            Assert.Contains("[Button] Disconnect", p[0].Run("look"));
            p[0].Run("key Escape");
            Assert.DoesNotContain("Disconnect", p[0].Run("look"));
            p[0].Run("key Escape");
            p[0].Run("click Disconnect");
            // Disconnect takes alice back to the title's Multiplayer button; a second later, bob's
            // player list holds only himself.
            Assert.Contains("[Button] Multiplayer", Play.Look(p[0], "Multiplayer"));
            p[1].Run("wait 1");
            p[1].Run("key Tab");
            string look = Play.Look(p[1], "nameLabel");
            Assert.Contains("[Text] nameLabel \"bob\"", look);
            Assert.DoesNotContain("alice", look);
        });
    }

    [Fact]
    public void HudShowsStatsMessagesAndLegend()
    {
        World(1, (p, dir) =>
        {
            string look = Play.Look(p[0], "HP \"100\"");
            // The stats come in this order: HP at 100, then HGR, VIT and SPL at 1.
            Assert.Contains("[Text] HP \"100\"\n[Text] HGR \"1\"\n[Text] VIT \"1\"\n[Text] SPL \"1\"", look);
            Assert.Contains("[Text] messageText \"New Role: Citizen\"\n[Text] messageText \"Work as Citizen\"", look);
            // The location text stays hidden until M is pressed.
            Assert.DoesNotContain("locationText", look);
            p[0].Run("key M");
            Assert.Contains("[Text] locationText", Play.Look(p[0], "locationText"));
        });
    }

    [Fact]
    public void ChatReachesOthersAndOverTheHead()
    {
        World(2, (p, dir) =>
        {
            // T opens chat to everyone, and bob sees the line with alice's name in white.
            p[0].Run("key T");
            p[0].Run("type inputField hello all");
            p[0].Run("key Return");
            Assert.Contains("[Text] messageText \"<color=#FFFFFF>alice</color>: hello all\"", Play.Look(p[1], "hello all"));
            // Y sends near chat: alice sees the plain text, and bob sees it over her head as a
            // text named alice.
            p[0].Run("key Y");
            p[0].Run("type inputField near you");
            p[0].Run("key Return");
            Assert.Contains("[Text] messageText \"near you\"", Play.Look(p[0], "near you"));
            Assert.Contains("[Text] alice \"near you\"", Play.Look(p[1], "near you"));
            // Return on an empty field closes it; a second later bob still has only one line from
            // alice, so no empty line reached him.
            p[0].Run("key T");
            Assert.Contains("[Input] inputField", p[0].Run("look"));
            p[0].Run("key Return");
            Assert.DoesNotContain("inputField", p[0].Run("look"));
            p[1].Run("wait 1");
            Assert.Single(Regex.Matches(p[1].Run("look"), "alice</color>"));
        });
    }

    [Fact]
    public void FunctionKeysOpenTheServersPanel()
    {
        World(1, (p, dir) =>
        {
            // F1 shows Data/F1.txt from the server's directory; after F12 and a one-second wait
            // the text is gone.
            File.WriteAllText(Path.Combine(dir, "Data", "F1.txt"), "Rules: be kind");
            p[0].Run("key F1");
            Assert.Contains("[Text] text \"Rules: be kind\"", Play.Look(p[0], "Rules"));
            p[0].Run("key F12");
            p[0].Run("wait 1");
            Assert.DoesNotContain("Rules", p[0].Run("look"));
        });
    }
}
