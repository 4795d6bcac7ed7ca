// Ids of the packets sent to the server, in the order SvManager registers their handlers.
public static class MessageTypes {
    /// <summary>
    /// Ids rise by one from 0 with no gaps, eight per declaration. Register is the id
    /// RegisterMenu.Confirm sends, followed by the version, skin index, username, password hash and
    /// wearable choices.
    /// </summary>
    public const byte Register = 0, Login = 1, Ping = 2, Fire = 3, TransferView = 4, TransferSearch = 5, TransferShop = 6, TransferTrade = 7;
    public const byte ViewItems = 8, Rob = 9, Collect = 10, StopInventory = 11, Drop = 12, TradeRequest = 13, FinalizeTrade = 14, ConfirmTrade = 15;
    public const byte GetItemValue = 16, CheckHit = 17, Reload = 18, ExitTransport = 19, Drive = 20, Passenger = 21, EntityValue = 22, BuyTransport = 23;
    public const byte BuyApartment = 24, BuyFurniture = 25, HandsUp = 26, ShowCrimes = 27, Search = 28, OpenShop = 29, GetJob = 30, QuitJob = 31;
    public const byte Restrict = 32, Unrestrict = 33, Free = 34, DeliverItem = 35, UpdateInput = 36, UpdatePlayer = 37, UpdateTransport = 38, UpdateRotation = 39;
    public const byte Jump = 40, Embark = 41, Disembark = 42, PlaceInJail = 43, Balance = 44, Deposit = 45, Withdraw = 46, LocalMessage = 47;
    public const byte GlobalMessage = 48, ProgressAction = 49, SetTransport = 50, SetSiren = 51, TrySetEquipable = 52, StartVote = 53, VoteYes = 54, Consume = 55;
    public const byte DrugTest = 56, Suicide = 57, Stance = 58, EnterPlace = 59, ExitPlace = 60, VoiceChat = 61, Timescale = 62, AdminKick = 63;
    public const byte AdminBan = 64, Restrain = 65, AdminTeleport = 66, AdminRemoveJob = 67, RequestServerInfo = 68, SellApartment = 69, Invite = 70, KickOut = 71;
    /// <summary>
    /// The highest id is 79, so a new type continues at 80; each id must stay unique and below 256
    /// to fit in a byte.
    /// </summary>
    public const byte Horn = 72, RemoveEntity = 73, SendCall = 74, RequestAdd = 75, AcceptRequest = 76, DenyRequest = 77, SetWearable = 78, FunctionKey = 79;
}
