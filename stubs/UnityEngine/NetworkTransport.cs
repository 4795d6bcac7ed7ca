// Plain stand-in for the engine: UNet's transport calls over TCP on this machine.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking
{
	public static class NetworkTransport
	{
		class Host
		{
			public Socket l;
			public int n, max;
			public ConcurrentDictionary<int, (Socket s, IPEndPoint e)> c = new();
			public ConcurrentQueue<(NetworkEventType t, int c, int ch, byte[] d, byte e)> q = new();
		}

		static List<Host> hosts = new();

		static void Run(ThreadStart f) => new Thread(f) { IsBackground = true }.Start();

		static void Open(Host h, int id, Socket s)
		{
			s.NoDelay = true;
			h.c[id] = (s, (IPEndPoint)s.RemoteEndPoint);
			h.q.Enqueue((NetworkEventType.ConnectEvent, id, 0, null, 0));
			Run(() =>
			{
				var hd = new byte[3];
				try
				{
					while (true)
					{
						Fill(s, hd);
						var d = new byte[hd[0] | hd[1] << 8];
						Fill(s, d);
						h.q.Enqueue((NetworkEventType.DataEvent, id, hd[2], d, 0));
					}
				}
				catch { h.q.Enqueue((NetworkEventType.DisconnectEvent, id, 0, null, 0)); }
			});
		}

		static void Fill(Socket s, byte[] d)
		{
			for (int i = 0, r; i < d.Length; i += r)
				if ((r = s.Receive(d, i, d.Length - i, 0)) == 0) throw new Exception();
		}

		/// <summary>
		/// The global configuration is ignored here, where Unity applies it to the transport.
		/// </summary>
		public static void Init(GlobalConfig config) { }

		public static int AddHost(HostTopology topology, int port, string ip)
		{
			var h = new Host { max = topology.max };
			if (port != 0)
				try
				{
					var a = string.IsNullOrEmpty(ip) ? IPAddress.IPv6Any : IPAddress.Parse(ip);
					h.l = a.Equals(IPAddress.IPv6Any) ? new Socket(SocketType.Stream, ProtocolType.Tcp) : new Socket(a.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
					h.l.Bind(new IPEndPoint(a, port));
					h.l.Listen();
					// A connection past the topology's limit is refused; an admitted one is told so by one byte.
					Run(() => { try { while (true) { var s = h.l.Accept(); if (h.c.Count < h.max && s.Send(new byte[1], 0, 1, 0, out _) == 1) Open(h, Interlocked.Increment(ref h.n), s); else s.Dispose(); } } catch { } });
				}
				catch { return -1; }
			hosts.Add(h);
			return hosts.Count - 1;
		}

		public static int Connect(int hostId, string address, int port, int exeptionConnectionId, out byte error)
		{
			var h = hosts[hostId];
			int id = Interlocked.Increment(ref h.n);
			h.c[id] = default;
			Run(() =>
			{
				var s = new Socket(SocketType.Stream, ProtocolType.Tcp);
				try { s.Connect(address, port); Fill(s, new byte[1]); }
				catch
				{
					s.Dispose();
					h.q.Enqueue((NetworkEventType.DisconnectEvent, id, 0, null, (byte)NetworkError.Timeout));
					return;
				}
				Open(h, id, s);
			});
			error = 0;
			return id;
		}

		public static bool Send(int hostId, int connectionId, int channelId, byte[] buffer, int size, out byte error)
		{
			error = (byte)NetworkError.WrongConnection;
			if (!hosts[hostId].c.TryGetValue(connectionId, out var x)) return false;
			var f = new byte[size + 3];
			f[0] = (byte)size;
			f[1] = (byte)(size >> 8);
			// Only the channel number travels with the data, and its QoS type has no effect here:
			// every message goes reliably and in order over TCP.
			f[2] = (byte)channelId;
			Array.Copy(buffer, 0, f, 3, size);
			try { x.s.Send(f); } catch { return false; }
			error = 0;
			return true;
		}

		public static NetworkEventType ReceiveFromHost(int hostId, out int connectionId, out int channelId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
		{
			var h = hosts[hostId];
			connectionId = channelId = receivedSize = error = 0;
			while (h.q.TryDequeue(out var e))
				if (h.c.TryGetValue(e.c, out var x))
				{
					if (e.t == NetworkEventType.DisconnectEvent)
					{
						h.c.TryRemove(e.c, out _);
						x.s?.Dispose();
					}
					connectionId = e.c;
					channelId = e.ch;
					error = e.e;
					if (e.d != null)
					{
						receivedSize = e.d.Length;
						// bufferSize is not checked here, where Unity reports a message too long
						// for the buffer as an error and does not copy it.
						e.d.CopyTo(buffer, 0);
					}
					return e.t;
				}
			return NetworkEventType.Nothing;
		}

		public static bool Disconnect(int hostId, int connectionId, out byte error)
		{
			bool ok = hosts[hostId].c.TryRemove(connectionId, out var x);
			x.s?.Dispose();
			error = (byte)(ok ? NetworkError.Ok : NetworkError.WrongConnection);
			return ok;
		}

		public static void Shutdown()
		{
			foreach (var h in hosts)
			{
				h.l?.Dispose();
				foreach (var x in h.c.Values) x.s?.Dispose();
			}
			hosts.Clear();
		}

		public static void GetConnectionInfo(int hostId, int connectionId, out string address, out int port, out NetworkID network, out NodeID dstNode, out byte error)
		{
			var e = hosts[hostId].c.TryGetValue(connectionId, out var x) ? x.e : null;
			var a = e?.Address;
			if (a != null && a.IsIPv4MappedToIPv6) a = a.MapToIPv4();
			address = a?.AddressFamily == AddressFamily.InterNetwork ? "::ffff:" + a : a?.ToString();
			port = e?.Port ?? 0;
			network = 0;
			dstNode = 0;
			error = (byte)(e == null ? NetworkError.WrongConnection : NetworkError.Ok);
		}

		public static int GetNetworkTimestamp() => Environment.TickCount;

		public static int GetRemoteDelayTimeMS(int hostId, int connectionId, int remoteTime, out byte error)
		{
			error = 0;
			// The delay is the local tick count minus the sender's, which holds only when both
			// ends share this machine's clock.
			return Environment.TickCount - remoteTime;
		}

		public static int GetOutgoingMessageQueueSize(int hostId, out byte error)
		{
			error = 0;
			// This is always 0 here, where Unity counts the messages waiting to be sent.
			return 0;
		}
	}
}
