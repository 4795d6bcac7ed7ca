/// <summary>
/// Integer connection markers: zero for an error and -1 for serverside.
/// </summary>
public static class Connection {
    public const int Error = 0;
    public const int Serverside = -1;
}
