using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

// The players list, server info and the admin actions.
public class AdminTests
{
    static readonly string[] names = { "alice", "bob", "carol" };

    // A server whose admins file names alice; the clients log in as alice, bob (moved to a saved place, Police) and carol.
    static void Admin(int clients, Action<string, GameProcess[]> test)
    {
        string dir = ServerTests.Build("Data/admins.txt", "alice\n", "Data/serverinfo.txt", "Rules: be nice");
        var p = new GameProcess[clients];
        try
        {
            using (var server = AccountTests.Server(dir))
            {
                if (clients > 1) AccountTests.Saved(dir, "bob", "{\"x\":20,\"y\":0,\"z\":20}", JobIndex.Police);
                for (int i = 0; i < clients; i++)
                {
                    p[i] = Play.Client(dir);
                    if (i == 1)
                    {
                        p[i].Run("type usernameField bob");
                        p[i].Run("type passwordField secret");
                        p[i].Run("click Confirm");
                        Play.Look(p[i], "clockText");
                    }
                    else Play.Register(p[i], names[i]);
                }
                test(dir, p);
            }
        }
        finally
        {
            foreach (var c in p) c?.Dispose();
            Directory.Delete(dir, true);
        }
    }

    static int Clock(GameProcess c)
    {
        Match m = Regex.Match(c.Run("look"), "clockText \"(\\d\\d):(\\d\\d)\"");
        return int.Parse(m.Groups[1].Value) * 60 + int.Parse(m.Groups[2].Value);
    }

    // Minutes the client's clock runs in a second of this test's own time, over a 2 s wait.
    static double Minutes(GameProcess c)
    {
        var watch = System.Diagnostics.Stopwatch.StartNew();
        int start = Clock(c);
        c.Run("wait 2");
        return (Clock(c) - start + 1440) % 1440 / watch.Elapsed.TotalSeconds;
    }

    // A non-admin player that speaks the protocol and asks for every admin action.
    static void NonAdmin()
    {
        var link = ServerTests.Link.Open();
        link.Send(MessageTypes.Register, "1.0", (byte)0, "eve", 1, "");
        link.Next(2);
        link.Send(MessageTypes.Timescale, BitConverter.SingleToInt32Bits(10f));
        for (byte action = MessageTypes.AdminKick; action <= MessageTypes.AdminRemoveJob; action++)
            for (int id = 1; id <= 4; id++) link.Send(action, id);
        Thread.Sleep(1000);
    }

    // Opens the players list and the action menu of a player's row.
    static void Row(GameProcess c, string name)
    {
        c.Run("key Tab");
        Match m = Regex.Match(Play.Look(c, name), "ClPlayerButton\\(Clone\\) \"(\\d+)\"\n\\[Text\\] nameLabel \"" + name);
        c.Run("click " + m.Groups[1].Value);
    }

    [Fact]
    public void PlayersListMarksOwnRowAndShowsServerInfo()
    {
        Admin(1, (dir, p) =>
        {
            p[0].Run("key Tab");
            string look = Play.Look(p[0], "alice");
            Assert.Contains("[Text] nameLabel \"alice\" #FFEB04", look);
            Assert.Single(Regex.Matches(look, "nameLabel"));
            p[0].Run("click Info");
            Assert.Contains("Rules: be nice", Play.Look(p[0], "be nice"));
        });
    }

    [Fact]
    public void AdminTimescaleReachesEveryClient()
    {
        Admin(2, (dir, p) =>
        {
            NonAdmin();
            Assert.InRange(Minutes(p[1]), 0.3, 2);
            p[1].Run("key Tab");
            Assert.Contains("[Button] adminButton \"Admin\" (disabled)", Play.Look(p[1], "adminButton"));
            p[0].Run("key Tab");
            p[0].Run("click Admin");
            p[0].Run("click Timescale");
            p[0].Run("type inputField 10");
            p[0].Run("click Set");
            p[1].Run("wait 1");
            Assert.InRange(Minutes(p[1]), 5, 12);
            Assert.InRange(Minutes(p[0]), 5, 12);
        });
    }

    [Fact]
    public void AdminActionsWorkOnlyForAdmins()
    {
        Admin(3, (dir, p) =>
        {
            string bans = File.ReadAllText(Path.Combine(dir, "Data/bans.txt"));
            NonAdmin();
            Assert.Equal(bans, File.ReadAllText(Path.Combine(dir, "Data/bans.txt")));
            Assert.Contains("clockText", p[1].Run("look"));
            Row(p[0], "bob");
            Assert.Contains("\"Remove Job\"", Play.Look(p[0], "Remove Job"));
            p[0].Run("click Restrain");
            p[1].Run("wait 1");
            p[1].Run("key Escape");
            p[1].Run("click Suicide");
            Assert.Contains("Cannot suicide when cuffed", Play.Look(p[1], "cuffed"));
            Row(p[0], "bob");
            p[0].Run("click Remove Job");
            Assert.Contains("New Role: Citizen", Play.Look(p[1], "Citizen"));
            Row(p[0], "bob");
            p[0].Run("click Teleport");
            Row(p[0], "carol");
            p[0].Run("click Ban");
            Assert.Contains("[Button] Multiplayer", Play.Look(p[2], "Multiplayer"));
            Assert.Contains("# carol", File.ReadAllText(Path.Combine(dir, "Data/bans.txt")));
            Row(p[0], "bob");
            p[0].Run("click Kick");
            Assert.Contains("[Button] Multiplayer", Play.Look(p[1], "Multiplayer"));
            p[0].Dispose();
            Thread.Sleep(1000);
            Assert.Equal("{\"x\":20,\"y\":0,\"z\":20}", AccountTests.Save(dir, "alice")["position"].ToJsonString());
        });
    }
}
