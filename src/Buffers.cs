/*
 * Provides shared 8192-byte read and write buffers, with a NetworkReader and a NetworkWriter over
 * them. The helpers serialise a packet id followed by arguments into the writer. Every call
 * restarts at position zero, so the previous message must be sent or copied, as Packet does,
 * before the next write.
 */
using UnityEngine;
using UnityEngine.Networking;

public static class Buffers {
	public static byte[] readBuffer = new byte[8192];
	public static byte[] writeBuffer = new byte[8192];
	public static NetworkReader reader = new NetworkReader(readBuffer);
	public static NetworkWriter writer = new NetworkWriter(writeBuffer);


    public static void WriteObject(byte packet, object[] args) {
		writer.SeekZero();
		writer.Write(packet);
		// Each argument is written by its runtime type, in argument order. Arguments of unmatched
		// types are skipped without error.
		foreach (object arg in args){

			if (arg is int) writer.Write((int)arg);

			else if (arg is Vector3) writer.Write((Vector3)arg);

			else if (arg is Quaternion) writer.Write((Quaternion)arg);

			else if (arg is byte) writer.Write((byte)arg);

			else if (arg is bool) writer.Write((bool)arg);

			else if (arg is float) writer.Write((float)arg);

            else if (arg is SizedArray){
                // Only the first size bytes are written, prefixed by their length.
                SizedArray sizedArray = (SizedArray)arg;
                writer.WriteBytesAndSize(sizedArray.array, sizedArray.size);
            }

            else if (arg is string) writer.Write((string)arg);
			
			else if (arg is byte[]) writer.WriteBytesFull((byte[])arg);
		}
    }

    /// <summary>
    /// Uses the same layout for value-type arguments only, so strings and byte arrays are not
    /// written here.
    /// </summary>
    public static void WriteObject(byte packet, System.ValueType[] args) {
        writer.SeekZero();
        writer.Write(packet);
        foreach(object arg in args) {
            if (arg is int) writer.Write((int)arg);

			else if (arg is Vector3) writer.Write((Vector3)arg);

            else if (arg is Quaternion) writer.Write((Quaternion)arg);

            else if (arg is byte) writer.Write((byte)arg);

            else if (arg is bool) writer.Write((bool)arg);

            else if (arg is float) writer.Write((float)arg);

            else if (arg is SizedArray) {
                SizedArray sizedArray = (SizedArray)arg;
                writer.WriteBytesAndSize(sizedArray.array, sizedArray.size);
            }
        }
    }

}
