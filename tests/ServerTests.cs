/*
 * Tests the dedicated server by starting it from edited copies of the build and probing it with
 * Link, a raw transport client that writes protocol messages and reads each reply's first byte as
 * its packet type. Build copies the build output and then rewrites or deletes data files. Each
 * test deletes that folder in a finally. Link connects to the game port 5557, and Listed reads the
 * master's list over HTTP on port 5560, which Players polls until the count settles.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using UnityEngine.Networking;
using Xunit;

// The dedicated server, its master registration and its admission control.
public class ServerTests
{
    // A test client that speaks the game's protocol through the engine stand-in's transport.
    public sealed class Link
    {
        readonly int host, conn;
        public readonly byte[] data = new byte[8192];

        Link(int host, int conn) { this.host = host; this.conn = conn; }

        public static Link Try()
        {
            NetworkTransport.Init(new GlobalConfig());
            var config = new ConnectionConfig();
            config.AddChannel(QosType.ReliableSequenced);
            int host = NetworkTransport.AddHost(new HostTopology(config, 1), 0, null);
            var link = new Link(host, NetworkTransport.Connect(host, "127.0.0.1", 5557, 0, out byte error));
            return link.Next(5) == NetworkEventType.ConnectEvent ? link : null;
        }

        // Connects, retrying while the server starts.
        public static Link Open()
        {
            // Up to 60 tries, sleeping 500 ms after each failed one on top of that try's own 5 s
            // wait.
            for (int i = 0; i < 60; i++, Thread.Sleep(500)) { Link link = Try(); if (link != null) return link; }
            throw new TimeoutException("no server");
        }

        /// <summary>
        /// Polls every 20 ms; a DataEvent's payload overwrites data, and Nothing is returned once
        /// the time runs out.
        /// </summary>
        public NetworkEventType Next(double seconds)
        {
            var watch = Stopwatch.StartNew();
            for (; watch.Elapsed.TotalSeconds < seconds; Thread.Sleep(20))
            {
                var e = NetworkTransport.ReceiveFromHost(host, out int c, out int ch, data, data.Length, out int size, out byte error);
                if (e != NetworkEventType.Nothing) return e;
            }
            return NetworkEventType.Nothing;
        }

        /// <summary>
        /// Each argument is written by its runtime type (byte, int, byte[] via WriteBytesFull), and
        /// anything else is cast to string, so another type throws InvalidCastException. Only the
        /// first Position bytes of the buffer are sent, on channel 0.
        /// </summary>
        public void Send(params object[] args)
        {
            byte[] buffer = new byte[256];
            var writer = new NetworkWriter(buffer);
            foreach (object a in args)
                if (a is byte b) writer.Write(b); else if (a is int i) writer.Write(i); else if (a is byte[] d) writer.WriteBytesFull(d); else writer.Write((string)a);
            NetworkTransport.Send(host, conn, 0, buffer, writer.Position, out byte error);
        }

        // Skips data until the given event; with a name, until an AddEntity packet (2) naming it.
        public NetworkEventType Until(NetworkEventType type, string name = null)
        {
            NetworkEventType e;
            // Called with DisconnectEvent, every data event is skipped because type != e, so name
            // is never read. With DataEvent, it stops only on an AddEntity packet whose whole
            // buffer, decoded as UTF-8, contains name.
            while ((e = Next(10)) == NetworkEventType.DataEvent && (type != e || data[0] != ClPacket.AddEntity || !System.Text.Encoding.UTF8.GetString(data).Contains(name))) { }
            return e;
        }

        public void Close() => NetworkTransport.Disconnect(host, conn, out byte error);
    }

    // A copy of the build with its data files edited before the server starts.
    public static string Build(params string[] files)
    {
        string dir = GameProcess.TempDir(), build = AppContext.BaseDirectory;
        foreach (string f in Directory.GetFiles(build, "*", SearchOption.AllDirectories))
        {
            string to = Path.Combine(dir, Path.GetRelativePath(build, f));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(f, to);
        }
        // Arguments come in path/content pairs, and null content deletes the file;
        // Build("Data/settings.txt", null) removes the settings file.
        for (int i = 0; i < files.Length; i += 2)
            if (files[i + 1] == null) File.Delete(Path.Combine(dir, files[i])); else File.WriteAllText(Path.Combine(dir, files[i]), files[i + 1]);
        return dir;
    }

    static string Settings(string players, string whitelist = "false") => "# test\nServerName=Test Server\nIP=127.0.0.1\nPlayers=" + players + "\nWhitelist=" + whitelist + "\n";

    /// <summary>
    /// Passes only if the server prints waitFor, refuses a connection and is still running.
    /// </summary>
    static string Server(string dir, string waitFor)
    {
        try
        {
            using (var server = Play.Server(dir))
            {
                string seen = server.WaitFor(waitFor);
                Assert.Null(Link.Try());
                Assert.False(server.Exited);
                return seen;
            }
        }
        finally { Directory.Delete(dir, true); }
    }

    [Fact]
    public void ServerStartsFromItsSettingsFile()
    {
        using (var server = Play.Server(GameProcess.TempDir()))
        {
            Link.Open();
            // After the first connection, waits 3 s to check that the server stays up and still
            // accepts another.
            Thread.Sleep(3000);
            Assert.False(server.Exited);
            Assert.NotNull(Link.Try());
        }
        // Without a settings file, and with Players=many, the server must print the exception yet
        // keep running with no listener.
        Server(Build("Data/settings.txt", null), "FileNotFoundException");
        Server(Build("Data/settings.txt", Settings("many")), "ArgumentOutOfRangeException");
    }

    static (string name, string address, byte players, byte max, bool whitelist) Listed()
    {
        // Reads one record from the reply: name, address, player count, maximum and the whitelist
        // flag.
        using (var http = new HttpClient())
        using (var reader = new BinaryReader(new MemoryStream(http.GetByteArrayAsync("http://127.0.0.1:5560/servers").Result)))
            return (reader.ReadString(), reader.ReadString(), reader.ReadByte(), reader.ReadByte(), reader.ReadBoolean());
    }

    static byte Players(byte expected)
    {
        // Up to 50 polls 200 ms apart. The final read is returned for the caller to assert, so a
        // count that never settles fails there.
        for (int i = 0; i < 50 && Listed().players != expected; i++) Thread.Sleep(200);
        return Listed().players;
    }

    [Fact]
    public void ServerRegistersWithMasterAndCountsPlayers()
    {
        string dir = Build("Data/settings.txt", Settings("12", "true"));
        try
        {
            // Master.dll already exists in dir, so GameProcess copies nothing, and the finally
            // deletes the folder.
            using (var master = new GameProcess(dir, "Master", "-version", "1.0"))
            {
                master.WaitFor("Master listening");
                using (var server = Play.Server(dir))
                {
                    master.WaitFor("Registered Test Server at ::ffff:127.0.0.1");
                    // The master records the server's address in IPv4-mapped IPv6 form.
                    Assert.Equal(("Test Server", "::ffff:127.0.0.1", (byte)0, (byte)12, true), Listed());
                    // Two bare connections count as players without logging in, and closing one
                    // drops the count to 1.
                    Link a = Link.Open(), b = Link.Open();
                    Assert.Equal(2, Players(2));
                    a.Close();
                    Assert.Equal(1, Players(1));
                }
            }
        }
        finally { Directory.Delete(dir, true); }
    }

    [Fact]
    public void FullServerRefusesPlayers()
    {
        string dir = Build("Data/settings.txt", Settings("1"));
        try
        {
            // With Players=1, the first client fills the only slot.
            using (var server = Play.Server(dir))
            using (var first = Play.Client(GameProcess.TempDir()))
            using (var second = new GameProcess(GameProcess.TempDir(), "Game"))
            {
                Play.Look(second, "Multiplayer");
                second.Run("click Multiplayer");
                // Sent without waiting for the echo; WaitFor then looks for the connection error,
                // after which the second client is back at the main menu.
                second.Send("click Localhost");
                second.WaitFor("Exception: Connection Error");
                string look = Play.Look(second, "Singleplayer");
                Assert.Contains("[Button] Multiplayer", look);
                Assert.DoesNotContain("registerButton", look);
            }
        }
        finally { Directory.Delete(dir, true); }
    }

    static void Refused(Link link, params object[] login)
    {
        link.Send(login);
        Assert.Equal(NetworkEventType.DataEvent, link.Next(10));
        // The reply's first byte must be FailPassword.
        Assert.Equal(ClPacket.FailPassword, link.data[0]);
    }

    [Fact]
    public void ServerAdmitsOnlyWhomItShould()
    {
        string dir = Build("Data/settings.txt", Settings("8", "true"), "Data/whitelist.txt", "Admin\nVictim\n", "Data/admins.txt", "Admin\n");
        try
        {
            using (var server = Play.Server(dir))
            {
                Link link = Link.Open();
                var watch = Stopwatch.StartNew();
                // Refused for version 0.9, and Bob is refused both at login and at registration
                // since only Admin and Victim are whitelisted.
                Refused(link, MessageTypes.Login, "0.9", "Admin", 5);
                link.Send(MessageTypes.Login, "1.0", (byte)255, (byte)255);
                Refused(link, MessageTypes.Login, "1.0", "Bob", 5);
                Refused(link, MessageTypes.Register, "1.0", (byte)0, "Bob", 5, new byte[0]);
                string bans = Path.Combine(dir, "Data/bans.txt");
                // While the loopback address is listed in bans.txt, a new connection is dropped
                // within 3 s; clearing the file lets connections through again.
                File.AppendAllText(bans, "::ffff:127.0.0.1\n");
                Assert.Equal(NetworkEventType.DisconnectEvent, Link.Open().Next(3));
                File.WriteAllText(bans, "");
                Link admin = Link.Open(), victim = Link.Open();
                admin.Send(MessageTypes.Register, "1.0", (byte)0, "Admin", 5, new byte[0]);
                victim.Send(MessageTypes.Register, "1.0", (byte)0, "Victim", 5, new byte[0]);
                Assert.Equal(NetworkEventType.DataEvent, admin.Until(NetworkEventType.DataEvent, "Victim"));
                // The int at offset 5 of the AddEntity packet naming Victim is sent as the
                // AdminKick argument.
                admin.Send(MessageTypes.AdminKick, BitConverter.ToInt32(admin.data, 5));
                Assert.Equal(NetworkEventType.DisconnectEvent, victim.Until(NetworkEventType.DisconnectEvent));
                // After the kick, a fresh connection from the same address is dropped.
                Assert.Equal(NetworkEventType.DisconnectEvent, Link.Open().Next(3));
                // The first link, sending nothing since its early messages, must be dropped
                // between 6.5 and 12 s after the watch started, and the server logs a ping timeout
                // for connection 1.
                Assert.Equal(NetworkEventType.DisconnectEvent, link.Until(NetworkEventType.DisconnectEvent));
                Assert.InRange(watch.Elapsed.TotalSeconds, 6.5, 12);
                server.WaitFor("Exception: Ping timeout for connection 1");
            }
        }
        finally { Directory.Delete(dir, true); }
    }
}
