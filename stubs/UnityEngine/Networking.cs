// Plain stand-in for the engine: UNet's configs, enums, NetworkReader and NetworkWriter.
using System;
using System.Buffers.Binary;
using System.Text;

namespace UnityEngine.Networking
{
	public enum NetworkError { Ok, WrongHost, WrongConnection, Timeout = 6 }
	public enum NetworkEventType { DataEvent, ConnectEvent, DisconnectEvent, Nothing }
	public enum QosType { Reliable, ReliableSequenced, ReliableFragmentedSequenced, UnreliableSequenced }
	public enum ReactorModel { SelectReactor }
	public enum ConnectionAcksType { Acks128 }

	public class GlobalConfig
	{
		public ReactorModel ReactorModel { get; set; }
		public byte ThreadPoolSize { get; set; }
		public uint MaxTimerTimeout { get; set; }
		public uint MinTimerTimeout { get; set; }
		public uint ThreadAwakeTimeout { get; set; }
		public ushort MaxHosts { get; set; }
		public ushort MaxPacketSize { get; set; }
		public ushort ReactorMaximumReceivedMessages { get; set; }
		public ushort ReactorMaximumSentMessages { get; set; }
	}

	public class ConnectionConfig
	{
		byte n;
		public byte AddChannel(QosType value) => n++;
		/// <summary>
		/// No setting is checked here, where Unity's Validate throws for an invalid configuration.
		/// </summary>
		public static void Validate(ConnectionConfig config) { }
		public ConnectionAcksType AcksType { get; set; }
		public bool UsePlatformSpecificProtocols { get; set; }
		public byte MaxConnectionAttempt { get; set; }
		public byte NetworkDropThreshold { get; set; }
		public byte OverflowDropThreshold { get; set; }
		public float BandwidthPeakFactor { get; set; }
		public uint AckDelay { get; set; }
		public uint AllCostTimeout { get; set; }
		public uint ConnectTimeout { get; set; }
		public uint DisconnectTimeout { get; set; }
		public uint InitialBandwidth { get; set; }
		public uint MinUpdateTimeout { get; set; }
		public uint PingTimeout { get; set; }
		public uint ReducedPingTimeout { get; set; }
		public uint ResendTimeout { get; set; }
		public uint SendDelay { get; set; }
		public uint UdpSocketReceiveBufferMaxSize { get; set; }
		public ushort FragmentSize { get; set; }
		public ushort MaxCombinedReliableMessageCount { get; set; }
		public ushort MaxCombinedReliableMessageSize { get; set; }
		public ushort MaxSentMessageQueueSize { get; set; }
		public ushort PacketSize { get; set; }
		public ushort WebSocketReceiveBufferMaxSize { get; set; }
	}

	public class HostTopology
	{
		internal int max;
		public HostTopology(ConnectionConfig defaultConfig, int maxDefaultConnections)
		{
			if (maxDefaultConnections <= 0) throw new ArgumentOutOfRangeException("maxDefaultConnections", "Number of connections should be > 0");
			max = maxDefaultConnections;
		}
		public float MessagePoolSizeGrowthFactor { get; set; }
		public ushort ReceivedMessagePoolSize { get; set; }
		public ushort SentMessagePoolSize { get; set; }
	}

	public class NetworkReader
	{
		byte[] b;
		int p;
		public NetworkReader(byte[] buffer) { b = buffer; }
		public void SeekZero() => p = 0;
		public byte ReadByte() => b[p++];
		public bool ReadBoolean() => b[p++] != 0;
		public int ReadInt32() => BinaryPrimitives.ReadInt32LittleEndian(Take(4));
		public float ReadSingle() => BinaryPrimitives.ReadSingleLittleEndian(Take(4));
		public Vector3 ReadVector3() => new Vector3(ReadSingle(), ReadSingle(), ReadSingle());
		public Quaternion ReadQuaternion() => new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
		public byte[] ReadBytesAndSize() => Take(BinaryPrimitives.ReadUInt16LittleEndian(Take(2))).ToArray();
		public string ReadString() => Encoding.UTF8.GetString(Take(BinaryPrimitives.ReadUInt16LittleEndian(Take(2))));
		ReadOnlySpan<byte> Take(int n) { p += n; return b.AsSpan(p - n, n); }
	}

	public class NetworkWriter
	{
		byte[] b;
		int p;
		public NetworkWriter(byte[] buffer) { b = buffer; }
		public short Position => (short)p;
		public void SeekZero() => p = 0;
		public void Write(byte value) => b[p++] = value;
		public void Write(bool value) => b[p++] = (byte)(value ? 1 : 0);
		public void Write(int value) { BinaryPrimitives.WriteInt32LittleEndian(b.AsSpan(p), value); p += 4; }
		public void Write(float value) { BinaryPrimitives.WriteSingleLittleEndian(b.AsSpan(p), value); p += 4; }
		public void Write(Vector3 value) { Write(value.x); Write(value.y); Write(value.z); }
		public void Write(Quaternion value) { Write(value.x); Write(value.y); Write(value.z); Write(value.w); }
		public void Write(string value) => WriteBytesFull(Encoding.UTF8.GetBytes(value ?? ""));
		/// <summary>
		/// A null buffer throws here, where Unity writes a zero length.
		/// </summary>
		public void WriteBytesFull(byte[] buffer) => WriteBytesAndSize(buffer, buffer.Length);
		public void WriteBytesAndSize(byte[] buffer, int count)
		{
			BinaryPrimitives.WriteUInt16LittleEndian(b.AsSpan(p), (ushort)count);
			Array.Copy(buffer, 0, b, p + 2, count);
			p += 2 + count;
		}
	}
}

namespace UnityEngine.Networking.Types
{
	public enum NetworkID : ulong { }
	public enum NodeID : ushort { }
}
