/// <summary>
/// Message ids for packets sent to clients, written as the first byte by Buffers.WriteObject.
/// Client and server must agree on every value.
/// </summary>
public static class ClPacket {
    /// <summary>
    /// Values run without gaps from 0 to 79, so inserting an id mid-list renumbers every later
    /// message. Because ids are bytes, they cannot exceed 255.
    /// </summary>
    public const byte VoiceChat = 0;
    public const byte UpdateTime = 1;
    public const byte AddEntity = 2;
    public const byte DestroyEntity = 3;
    public const byte DeactivateEntity = 4;
    public const byte ActivateEntity = 5;
    public const byte Relocate = 6;
    public const byte UpdateSmooth = 7;
    public const byte SetJob = 8;
    public const byte Murder = 9;
    /// <summary>
    /// Carries a text message. BattleRoyale uses it to announce the winner.
    /// </summary>
    public const byte GameMessage = 10;
    public const byte TransferItem = 11;
    public const byte View = 12;
    public const byte Searching = 13;
    public const byte Shopping = 14;
    public const byte ShowTradeInventory = 15;
    public const byte ShowSearchedInventory = 16;
    public const byte SetEquipable = 17;
    public const byte SetWearable = 18;
    public const byte OtherConfirmed = 19;
    public const byte SelfFinalized = 20;
    public const byte OtherFinalized = 21;
    public const byte FinishTrade = 22;
    public const byte UpdateShopValue = 23;
    public const byte Fire = 24;
    public const byte EnterTransport = 25;
    public const byte ExitTransport = 26;
    public const byte TransportState = 27;
    public const byte TransportOwner = 28;
    public const byte UpdateHealth = 29;
    public const byte HandsUp = 30;
    public const byte ShowCrimes = 31;
    public const byte DestroyMenu = 32;
    public const byte ClearCrimes = 33;
    public const byte AddCrime = 34;
    public const byte SetAdmin = 35;
    public const byte Spawn = 36;
    public const byte Effect = 37;
    public const byte Experience = 38;
    public const byte Rank = 39;
    public const byte ShowATMMenu = 40;
    public const byte UpdateBalance = 41;
    public const byte GlobalChatMessage = 42;
    public const byte LocalChatMessage = 43;
    public const byte Reload = 44;
    public const byte ShowTimer = 45;
    public const byte DestroyTimer = 46;
    public const byte Stats = 47;
    public const byte SetSiren = 48;
    public const byte FailPassword = 49;
    public const byte ServerInfo = 50;
    public const byte Force = 51;
    public const byte Jump = 52;
    public const byte Stance = 53;
    public const byte SetParent = 54;
    public const byte Explode = 55;
    public const byte SerializedItems = 56;
    public const byte SerializedWearables = 57;
    public const byte SerializedOffenses = 58;
    public const byte Timescale = 59;
    public const byte StartVote = 60;
    public const byte VoteUpdate = 61;
    public const byte ShowFunctionMenu = 62;
    public const byte CloseFunctionMenu = 63;
    /// <summary>
    /// Carries an int count. BattleRoyale sends the number of remaining players, and sends zero to
    /// eliminated players and when the mission exits.
    /// </summary>
    public const byte CounterUpdate = 64;
    public const byte Reset = 65;
    public const byte SetVault = 66;
    public const byte SetTerritory = 67;
    public const byte TerritoryStats = 68;
    public const byte CloneInterior = 69;
    public const byte ApartmentOwner = 70;
    public const byte DestroyApartment = 71;
    public const byte LoadingMenu = 72;
    public const byte RequestAdd = 73;
    public const byte RequestRemove = 74;
    public const byte RemoveWitness = 75;
    public const byte Horn = 76;
    public const byte Consume = 77;

    public const byte ShowProgressBar = 78;
    public const byte DestroyProgressBar = 79;
}
