using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;
using static Play;
using static VehicleTests;

// Gang wars, the vault, fires, votes and Battle Royale.
public class EventTests
{
    // A server (admins: eve) and clients; the saved player logs in with a job, a position and extra items (index, count).
    static void Game(string[] names, Action<GameProcess[]> test, string saved = null, int job = 0, string position = null, params int[] items)
    {
        string dir = ServerTests.Build("Data/admins.txt", "eve\n");
        var p = new GameProcess[names.Length];
        try
        {
            using (var server = AccountTests.Server(dir))
            {
                if (saved != null)
                {
                    AccountTests.Saved(dir, saved, position, job);
                    JsonNode save = AccountTests.Save(dir, saved);
                    save["myItems"] = new JsonArray(save["myItems"].AsArray().Select(x => (int)x).Concat(items.SelectMany(BitConverter.GetBytes).Select(x => (int)x)).Select(x => (JsonNode)x).ToArray());
                    File.WriteAllText(AccountTests.SavePath(dir, saved), save.ToJsonString());
                }
                for (int i = 0; i < p.Length; i++)
                {
                    p[i] = Play.Client(dir);
                    if (names[i] != saved) Play.Register(p[i], names[i]);
                    else
                    {
                        p[i].Run("type usernameField " + saved);
                        p[i].Run("type passwordField secret");
                        p[i].Run("click Confirm");
                        Play.Look(p[i], "clockText");
                    }
                }
                test(p);
            }
        }
        finally
        {
            foreach (var c in p) c?.Dispose();
            Directory.Delete(dir, true);
        }
    }

    static void Row(GameProcess c, string name, string action)
    {
        c.Run("key Tab");
        Match m = Regex.Match(Play.Look(c, name), "ClPlayerButton\\(Clone\\) \"(\\d+)\"\n\\[Text\\] nameLabel \"" + name);
        c.Run("click " + m.Groups[1].Value);
        c.Run("click " + action);
    }

    // bob (Red Gangster) stands behind alice on Green turf and punches her; alice buys a pistol and shoots him.
    [Fact]
    public void GangsterAttackStartsAGangWarThatEndsWhenTheAttackerDies()
    {
        Game(new[] { "bob", "alice" }, p =>
        {
            GameProcess b = p[0], a = p[1];
            b.Run("key Mouse0");
            foreach (var c in p)
                Assert.Contains("Red Gangster attacking Green Gangster territory - Check Map (Default: M)", Play.Look(c, "attacking"));
            string look = b.Run("look");
            Assert.Contains("Help your gang attack!", look);
            Assert.Matches("Defender lives: 4 Attacker lives: 1 Timeleft: (300|29\\d)", look);
            a.Run("hold LeftControl");
            Menu(a, 22.5f, "\"Shop\"");
            a.Run("click Shop");
            Item(a, "201", "Buy One");
            Item(a, "200", "Buy X");
            a.Run("type inputField 6");
            a.Run("click okayButton");
            Play.Look(a, "6 Pistol Ammo");
            a.Run("key Escape");
            a.Run("release LeftControl");
            Menu(a, 0, "\"Inventory\"");
            a.Run("click Inventory");
            Item(a, "201", "Bind Key");
            a.Run("key Escape");
            a.Run("key Alpha1");
            a.Run("mouse 52.5 0");
            a.Run("wait 1");
            for (int i = 0; i < 5; i++)
            {
                a.Run("key Mouse0");
                a.Run("wait 0.4");
            }
            Assert.Contains("Green Gangster defended their territory", Play.Look(b, "defended"));
        }, "bob", JobIndex.GangsterRed, "{\"x\":0,\"y\":0,\"z\":-1.5}");
    }

    // The vault stands 14 m out at 90 degrees; after the blast and the respawn it offers no bomb to a player who has one.
    [Fact]
    public void BombedVaultBlowsUpAndStaysOpen()
    {
        Game(new[] { "alice" }, p =>
        {
            GameProcess a = p[0];
            Menu(a, 45, "\"Shop\"");
            a.Run("click Shop");
            Item(a, "402", "Buy X");
            a.Run("type inputField 2");
            a.Run("click okayButton");
            Play.Look(a, "2 Bomb");
            a.Run("key Escape");
            a.Run("mouse 15 0");
            Walk(a, 1.4f);
            Menu(a, 0, "\"Bomb\"");
            a.Run("click Bomb");
            Assert.Contains("-1 Bomb", Play.Look(a, "-1 Bomb"));
            Assert.Equal(0, Hp(a, h => h <= 0));
            Assert.Equal(100, Hp(a, h => h >= 100));
            Walk(a, 1.4f);
            for (int i = 0; i < 3; i++)
            {
                a.Run("wait 0.5");
                a.Run("key Mouse2");
                Assert.DoesNotContain("\"Bomb\"", a.Run("look"));
                a.Run("key Mouse2");
            }
            Menu(a, 0, "\"Inventory\"");
            a.Run("click Inventory");
            Assert.Contains("[Button] 402 ", Play.Look(a, "[Button] 402 "));
        });
    }

    // A firefighter 10 m from the burning fire (50 m out at 112.5 degrees) walks in until it hurts, then sprays it.
    [Fact]
    public void FireHurtsAndTheExtinguisherPaysTheFirefighter()
    {
        Game(new[] { "bob" }, p =>
        {
            GameProcess b = p[0];
            b.Run("mouse 0 20");
            Menu(b, 0, "\"Inventory\"");
            b.Run("click Inventory");
            Item(b, "403", "Bind Key");
            b.Run("key Escape");
            b.Run("key Alpha1");
            b.Run("mouse 37.5 -20");
            Walk(b, 0.6f);
            for (int i = 0; i < 12 && Hp(b, h => true) == 100; i++)
            {
                Walk(b, 0.1f);
                b.Run("wait 1.1");
            }
            Assert.True(Hp(b, h => true) < 100, "the fire did not hurt");
            b.Run("key Mouse0");
            Assert.Contains("\"25 Money\"", Play.Look(b, "25 Money"));
        }, "bob", JobIndex.Firefighter, "{\"x\":36.96,\"y\":0,\"z\":-15.31}", 403, 1);
    }

    [Fact]
    public void VoteKickPassesAndBarsTheKickedButNotAdmins()
    {
        Game(new[] { "alice", "bob", "carol", "dave", "eve" }, p =>
        {
            Row(p[0], "eve", "Vote Kick");
            p[0].Run("wait 1");
            Assert.DoesNotContain("voteText", p[0].Run("look"));
            Row(p[0], "bob", "Vote Kick");
            foreach (var c in p)
                Assert.Contains("[Text] voteText \"Kick bob\"", Play.Look(c, "Kick bob"));
            for (int i = 2; i < 5; i++) p[i].Run("key PageUp");
            Assert.Contains("[Text] resultText \"4 player(s)\"", Play.Look(p[0], "4 player"));
            Assert.Contains("[Button] Multiplayer", Play.Look(p[1], "Multiplayer"));
            Assert.Contains("clockText", p[4].Run("look"));
            p[1].Run("click Multiplayer");
            p[1].Run("click Localhost");
            p[1].Run("wait 2");
            string look = Play.Look(p[1], "Multiplayer");
            Assert.Contains("[Button] Multiplayer", look);
            Assert.DoesNotContain("registerButton", look);
        });
    }

    [Fact]
    public void MissionVoteStartsBattleRoyaleAndPaysTheWinner()
    {
        Game(new[] { "alice", "bob" }, p =>
        {
            p[0].Run("key Tab");
            p[0].Run("click Missions");
            p[0].Run("click Battle Royale");
            p[0].Run("click Start Vote");
            Assert.Contains("[Text] voteText \"Battle Royale\"", Play.Look(p[1], "Battle Royale"));
            p[1].Run("key PageUp");
            Assert.Contains("[Text] resultText \"2 player(s)\"", Play.Look(p[0], "2 player"));
            foreach (var c in p)
                Assert.Contains("[Text] counterText \"2\"", Play.Look(c, "counterText"));
            p[1].Run("key Escape");
            p[1].Run("click Suicide");
            Assert.Contains("[Text] messageText \"alice has won Battle Royale!\"", Play.Look(p[0], "won Battle"));
            Assert.Contains("3000 Money", Play.Look(p[0], "3000 Money"));
            p[1].Run("wait 1");
            Assert.DoesNotContain("counterText", p[1].Run("look"));
        });
    }
}
