/*
 * Downloads a binary server list, reads its entries one at a time, and pings each host before
 * adding its button. GetServerlist keeps at most three pings in flight and pauses reading until
 * PingServer finishes one. OnDestroy releases the download, the stream, the reader and any pings
 * still running.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ServersMenu : ListMenu {
	WWW www;
	MemoryStream memStream;
	BinaryReader reader;

	List<Ping> serverPings = new List<Ping>();

	public override void FillButtons(object[] args) {
		StartCoroutine(GetServerlist());
	}
	
	public void RefreshHosts() {
		this.Refill();
	}

	public void Localhost() {
		DestroyMenu();

		manager.clManager.ConnectToServer(manager.localHost);
	}

	void OnGUI() {
		// A 6 by 6 pixel button in the top-left corner starts a server.
		if (GUI.Button(new Rect(0, 0, 6, 6), string.Empty)) {
			manager.InitializeServer();
		}
	}

	IEnumerator PingServer(ServerInfo serverInfo) {
		// Substring(7) drops the first seven characters of the address before pinging.
		Ping serverPing = new Ping(serverInfo.address.Substring(7));
		serverPings.Add(serverPing);

		// 3000 is both the wait limit in milliseconds and the ping shown when no reply arrives
		// within 3 seconds.
		serverInfo.ping = 3000;

		float endTime = Time.time + (serverInfo.ping * 0.001f);
		
		while (Time.time < endTime) {
			if (serverPing.isDone) {
				serverInfo.ping = serverPing.time;
				break;
			}
			
			yield return null;
		}

		CreateButton(serverInfo);

		// The ping leaves the list before it is destroyed, so the reader loop can start another
		// and OnDestroy will not destroy it twice.
		serverPings.Remove(serverPing);
		serverPing.DestroyPing();
	}

	protected void OnDestroy() {
		if (www != null) {
			www.Dispose();
		}

		if (memStream != null) {
			memStream.Dispose();
		}

		if (reader != null) {
			reader.Close();
		}

		foreach (Ping ping in serverPings) {
			if (ping != null) {
				ping.DestroyPing();
			}
		}
	}

	IEnumerator GetServerlist() {
		using (www = new WWW(ShManager.RandomURL(manager.serverlistURL))) {
			yield return www;

			using (memStream = new MemoryStream(www.bytes)) {
				using (reader = new BinaryReader(memStream)) {
					while (reader.BaseStream.Position < reader.BaseStream.Length) {
						// Each PingServer adds its ping before its first yield, so the count rises
						// immediately and caps reading at three.
						while (serverPings.Count < 3) {
							// Each entry is read as two strings, two bytes and a bool, in that
							// order, which must match the layout of the downloaded list.
							ServerInfo info = new ServerInfo(manager, contentPanel, reader.ReadString(), reader.ReadString(), reader.ReadByte(), reader.ReadByte(), reader.ReadBoolean());
							StartCoroutine(PingServer(info));

							// Checking after each entry ends the read at the last entry, without
							// waiting for the ping count to drop.
							if (reader.BaseStream.Position >= reader.BaseStream.Length) {
								yield break;
							}
							
							yield return null;
						}

						yield return null;
					}
				}
			}
		}
	}
}
