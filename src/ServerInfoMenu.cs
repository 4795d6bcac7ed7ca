/*
 * Shows the server info string passed as the first Initialize argument; args[0] must hold a
 * string.
 */
using UnityEngine;
using UnityEngine.UI;

public class ServerInfoMenu : Menu {
	[SerializeField]
	private Text infoText;
	
	public override void Initialize(ShManager manager, object[] args) {
		base.Initialize(manager, args);
	
		string serverInfo = (string)args[0];
		infoText.text = serverInfo;
	}
}
