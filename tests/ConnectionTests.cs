using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

// A client connects to a server from the title menu.
public class ConnectionTests
{
    // Whether the child server started in dir still runs.
    static bool Child(string dir)
    {
        foreach (Process p in Process.GetProcessesByName("Game"))
            if (new DirectoryInfo("/proc/" + p.Id + "/cwd").LinkTarget == dir) return true;
        return false;
    }

    [Fact]
    public void ClientStaysConnectedAndReturnsToTitleWhenLinkDrops()
    {
        string dir = ServerTests.Build();
        try
        {
            using (var client = new GameProcess(dir, "Game"))
            {
                using (var server = Play.Server(dir))
                {
                    ServerTests.Link.Open().Close();
                    Play.Look(client, "Multiplayer");
                    client.Run("click Multiplayer");
                    client.Run("click Localhost");
                    Assert.Contains("[Button] registerButton", Play.Look(client, "registerButton"));
                    client.Run("wait 10");
                    Assert.Contains("[Button] registerButton", client.Run("look"));
                    Assert.DoesNotContain("Ping timeout", server.Output);
                }
                string look = Play.Look(client, "Singleplayer");
                Assert.Contains("[Button] Multiplayer", look);
                Assert.DoesNotContain("registerButton", look);
            }
        }
        finally { Directory.Delete(dir, true); }
    }

    [Fact]
    public void MultiplayerListsRegisteredServersAndJoins()
    {
        string dir = ServerTests.Build("Data/settings.txt", "ServerName=Listed Server\nIP=127.0.0.1\nPlayers=12\nWhitelist=false\n");
        try
        {
            using (var master = new GameProcess(dir, "Master", "-version", "1.0"))
            using (var server = Play.Server(dir))
            using (var client = new GameProcess(dir, "Game"))
            {
                master.WaitFor("Registered Listed Server");
                Play.Look(client, "Multiplayer");
                client.Run("click Multiplayer");
                string row = "[Button] ClServerButton(Clone) \"Listed Server\"\n[Text] playersLabel \"0\"\n[Text] maxLabel \"12\"\n[Text] statusLabel \"Public\"\n[Text] pingLabel \"";
                Assert.Contains(row, Play.Look(client, "Listed Server"));
                client.Run("click Refresh");
                string look = Play.Look(client, "Listed Server");
                Assert.Contains(row, look);
                Assert.Single(look.Split('\n'), l => l.Contains("Listed Server"));
                client.Run("click Listed Server");
                client.Run("click Join Server");
                Assert.Contains("[Button] registerButton", Play.Look(client, "registerButton"));
            }
        }
        finally { Directory.Delete(dir, true); }
    }

    [Fact]
    public void SingleplayerStartsItsOwnServer()
    {
        string dir = ServerTests.Build();
        try
        {
            using (var client = new GameProcess(dir, "Game"))
            {
                Play.Look(client, "Singleplayer");
                client.Run("click Singleplayer");
                Assert.Contains("[Button] registerButton", Play.Look(client, "registerButton"));
                Assert.True(File.Exists(Path.Combine(dir, "server.tmp")));
                Assert.True(Child(dir));
                client.Send("quit");
                for (int i = 0; i < 100 && Child(dir); i++) Thread.Sleep(100);
                Assert.False(Child(dir));
            }
            File.Delete(Path.Combine(dir, "server.tmp"));
            using (var child = new GameProcess(dir, "Game", "-batchmode", "-singleplayer", "-nographics"))
            {
                for (int i = 0; i < 100 && !File.Exists(Path.Combine(dir, "server.tmp")); i++) Thread.Sleep(100);
                Assert.True(File.Exists(Path.Combine(dir, "server.tmp")));
                for (int i = 0; i < 300 && !child.Exited; i++) Thread.Sleep(100);
                Assert.True(child.Exited);
            }
        }
        finally { Directory.Delete(dir, true); }
    }
}
