/*
 * Acts as a ping watchdog: the connection counts as valid while fewer than 3.5 ping delays have
 * passed since the last ping, for example 7 seconds for a 2-second delay.
 */
using UnityEngine;

public sealed class ConnectionInfo {
	private float pingTime;
	private float pingDelay;

	public ConnectionInfo(float pingDelay){
		this.pingDelay = pingDelay;
		pingTime = Time.time;
	}

	public void UpdatePing(){
		pingTime = Time.time;
	}

	public bool ValidPingTime(){
		return Time.time < pingTime + (pingDelay * 3.5f);
	}
}
