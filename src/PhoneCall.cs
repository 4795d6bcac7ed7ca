/*
 * Represents a client-side phone call choice: sending it closes the current menu, then sends this
 * call index to the server on the reliable channel.
 */
using UnityEngine;

public sealed class PhoneCall {
	private ShManager manager;
	public byte callIndex;
	public byte jobIndex;

	public PhoneCall(ShManager manager, byte index, byte jobIndex){
		this.manager = manager;
		callIndex = index;
        this.jobIndex = jobIndex;
	}

	public void SendCall(){
		manager.clManager.DestroyCurrentMenu ();
		manager.clManager.SendToServer (Channel.Reliable, MessageTypes.SendCall, callIndex);
	}
}
