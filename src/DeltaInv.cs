/*
 * Defines byte codes for inventory changes, plus two tables indexed by those codes that map each
 * change to a counterpart code.
 */
using UnityEngine;

public static class DeltaInv {
	public const byte Null = 0;

	public const byte AddToMe = 1;
	public const byte RemoveFromMe = 2;

	public const byte AddToOther = 3;
	public const byte RemoveFromOther = 4;

	public const byte MeToOther = 5;
	public const byte OtherToMe = 6;

	public const byte MeToTrade = 7;
	public const byte TradeToMe = 8;

	public const byte OtherToTrade = 9;
	public const byte TradeToOther = 10;
    
    public const byte StealFromOther = 11;

    /// <summary>
    /// Example: MeToOther (5) maps to OtherToMe, and StealFromOther (11) maps to MeToTrade. Codes
    /// without a counterpart map to Null.
    /// </summary>
    public static byte[] InverseDelta = new byte[]{ Null, Null, Null, Null, Null,
				  									OtherToMe, MeToOther,
				  									OtherToTrade, TradeToOther,
				  									Null, Null,
                                                    MeToTrade};

	/// <summary>
	/// Example: AddToMe (1) maps to AddToOther, and MeToOther (5) maps to RemoveFromOther.
	/// </summary>
	public static byte[] ViewerDelta = new byte[]{ Null, AddToOther, RemoveFromOther, Null, Null, 
				 								   RemoveFromOther, AddToOther,
				 								   RemoveFromOther, AddToOther,
				 								   Null, Null,
                                                   AddToOther};
}
