/*
 * Data carried by UI buttons. Every class keeps the ShManager and a parent RectTransform, and each
 * subclass adds the objects its button refers to, all set through constructors.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonInfo
{
	public ShManager manager;
	public RectTransform parent;
	
	public ButtonInfo(ShManager manager, RectTransform parent)
	{
		this.manager = manager;
		this.parent = parent;
	}
}

public class ControlInfo : ButtonInfo
{
	public string function;
	public KeyInput keyInput;

	public ControlInfo(ShManager manager, RectTransform parent, KeyInput keyInput) : base(manager, parent)
	{
		this.keyInput = keyInput;
	}
}

public class CrimeInfo : ButtonInfo
{
	public ShPlayer player;
	public Offense offense;

	public CrimeInfo(ShManager manager, RectTransform parent, ShPlayer player, Offense offense) : base(manager, parent)
	{
		this.player = player;
		this.offense = offense;
	}
}

public class MissionInfo : ButtonInfo
{
	public Mission mission;
	
	public MissionInfo(ShManager manager, RectTransform parent, Mission mission) : base(manager, parent)
	{
		this.mission = mission;
	}
}

public class PhoneCallInfo : ButtonInfo
{
	public PhoneCall phoneCall;
	
	public PhoneCallInfo(ShManager manager, RectTransform parent, PhoneCall phoneCall) : base(manager, parent)
	{
		this.phoneCall = phoneCall;
	}
}

public class RequestItemInfo : ButtonInfo
{
	public RequestItem requestItem;
	
	public RequestItemInfo(ShManager manager, RectTransform parent, RequestItem requestItem) : base(manager, parent)
	{
		this.requestItem = requestItem;
	}
}

public class RequestInfo : ButtonInfo
{
	public ShPlayer player;
	public RequestItem requestItem;

	public RequestInfo(ShManager manager, RectTransform parent, ShPlayer player, RequestItem requestItem) : base(manager, parent)
	{
		this.player = player;
		this.requestItem = requestItem;
	}
}

public class ItemInfo : ButtonInfo
{
	/// <summary>
	/// The inventory entry the button shows; showValue, objectName and type are stored exactly as
	/// passed.
	/// </summary>
	public InventoryItem invItem;
	public bool showValue;
	public string objectName;
	public ButtonType type;
	public ShPlayer myPlayer;

	public ItemInfo(ShManager manager, RectTransform parent, InventoryItem invItem, bool showValue, string objectName, ButtonType type) : base(manager, parent)
	{
		this.invItem = invItem;
		this.showValue = showValue;
		this.objectName = objectName;
		this.type = type;
		
		// Captures the local player from clManager when the info is built, so later changes to
		// myPlayer are not reflected.
		myPlayer = manager.clManager.myPlayer;
	}
}

public class PlayerInfo : ButtonInfo
{
	public ShPlayer player;

	public PlayerInfo(ShManager manager, RectTransform parent, ShPlayer player) : base(manager, parent)
	{
		this.player = player;
	}
}

public class ResolutionInfo : ButtonInfo
{
	/// <summary>
	/// Width, height, refresh rate and fullscreen are kept together as one display mode choice.
	/// </summary>
	public int width;
	public int height;
	public int refreshRate;
	public bool fullscreen;
	
	public ResolutionInfo(ShManager manager, RectTransform parent, int width, int height, int refreshRate, bool fullscreen) : base(manager, parent)
	{
		this.width = width;
		this.height = height;
		this.refreshRate = refreshRate;
		this.fullscreen = fullscreen;
	}
}

public class ServerInfo : ButtonInfo
{
	public string serverName;
	public string address;
	/// <summary>
	/// players and max are bytes, so counts above 255 cannot be held.
	/// </summary>
	public byte players;
	public string status;
	public byte max;
	public int ping;

	public ServerInfo(ShManager manager, RectTransform parent, string serverName, string address, byte players, byte max, bool whitelist) : base(manager, parent)
	{
		this.serverName = serverName;
		this.address = address;
		this.players = players;
		this.max = max;
		// Status text comes from the whitelist flag, where true gives "Private" and false gives
		// "Public"; the flag itself is not stored.
		this.status = whitelist ? "Private" : "Public";
	}
}
