// Small working stand-in for the master server and its web endpoints (not the real service).
// Game servers register over the engine stand-in's NetworkTransport on the master port; HTTP on
// this machine serves the version text, the news text, the master's address and the server list.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine.Networking;
using UnityEngine.Networking.Types;

public static class Program
{
    class Entry { public string name, address; public byte players, max; public bool whitelist; }

    static readonly Dictionary<int, Entry> servers = new Dictionary<int, Entry>();

    static string Arg(string[] args, string key, string def)
    {
        int i = Array.IndexOf(args, key);
        return i >= 0 && i + 1 < args.Length ? args[i + 1] : def;
    }

    public static void Main(string[] args)
    {
        string host = Arg(args, "-host", "127.0.0.1");
        int port = int.Parse(Arg(args, "-port", "5558")), web = int.Parse(Arg(args, "-web", "5560"));
        string version = Arg(args, "-version", ""), news = Arg(args, "-news", "");

        NetworkTransport.Init(new GlobalConfig());
        var config = new ConnectionConfig();
        config.AddChannel(QosType.ReliableSequenced);
        int masterHost = NetworkTransport.AddHost(new HostTopology(config, 1000), port, null);
        if (masterHost < 0)
        {
            Console.WriteLine("Master port " + port + " is in use");
            Environment.Exit(1);
        }

        var http = new HttpListener();
        http.Prefixes.Add("http://" + host + ":" + web + "/");
        http.Start();
        new Thread(() => { for (;;) Serve(http.GetContext(), host, version, news); }) { IsBackground = true }.Start();
        Console.WriteLine("Master listening on " + port + ", web on " + web);

        byte[] buffer = new byte[1500];
        var reader = new NetworkReader(buffer);
        for (;;)
        {
            NetworkEventType e = NetworkTransport.ReceiveFromHost(masterHost, out int conn, out int channel, buffer, buffer.Length, out int size, out byte error);
            if (e == NetworkEventType.Nothing)
            {
                Thread.Sleep(20);
                continue;
            }
            lock (servers)
            {
                if (e == NetworkEventType.DisconnectEvent)
                {
                    servers.Remove(conn);
                }
                else if (e == NetworkEventType.DataEvent)
                {
                    reader.SeekZero();
                    byte packet = reader.ReadByte();
                    if (packet == 0)
                    {
                        NetworkTransport.GetConnectionInfo(masterHost, conn, out string address, out int p, out NetworkID n, out NodeID d, out error);
                        reader.ReadString(); // the server's version
                        servers[conn] = new Entry { address = address, name = reader.ReadString(), max = reader.ReadByte(), whitelist = reader.ReadBoolean() };
                        Console.WriteLine("Registered " + servers[conn].name + " at " + address);
                    }
                    else if (packet == 1 && servers.TryGetValue(conn, out Entry entry))
                    {
                        entry.players = reader.ReadByte();
                    }
                }
            }
        }
    }

    static void Serve(HttpListenerContext context, string host, string version, string news)
    {
        var body = new MemoryStream();
        string path = context.Request.Url.AbsolutePath.Trim('/');
        if (path == "servers")
        {
            using (var writer = new BinaryWriter(body, Encoding.UTF8, true))
            {
                lock (servers)
                {
                    foreach (Entry s in servers.Values)
                    {
                        writer.Write(s.name);
                        writer.Write(s.address);
                        writer.Write(s.players);
                        writer.Write(s.max);
                        writer.Write(s.whitelist);
                    }
                }
            }
        }
        else
        {
            string text = path == "version" ? version : path == "news" ? news : path == "ip" ? host : null;
            if (text == null)
            {
                context.Response.StatusCode = 404;
            }
            else
            {
                body.Write(Encoding.UTF8.GetBytes(text));
            }
        }
        context.Response.ContentLength64 = body.Length;
        context.Response.OutputStream.Write(body.ToArray());
        context.Response.Close();
    }
}
