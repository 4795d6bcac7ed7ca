/*
 * Captures the shared writer's current bytes together with a channel, so one message can be sent
 * to several players. SendToPlayer rewrites those bytes into the writer from position zero before
 * sending.
 */
using UnityEngine;

public struct Packet {
	private int channel;
	private byte[] buffer;

	public Packet(int channel){
		this.channel = channel;
		buffer = new byte[(int)Buffers.writer.Position];
		System.Array.Copy (Buffers.writeBuffer, buffer, Buffers.writer.Position);
	}

	public void SendToPlayer(ShPlayer player){
		Buffers.writer.SeekZero ();
		foreach (byte nByte in buffer) {
			Buffers.writer.Write (nByte);
		}
		player.manager.svManager.SendToConnection (player.svPlayer.connection, channel);
	}
}
