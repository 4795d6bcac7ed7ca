// Indices into SvPlayer's AI states. AI.cs fixes 1 Unstuck, 9 Wait, 10-19 Attack..ChaseExtinguish;
// here 0 Waypoint, 2 PullOver, 3 Freeze, 4 Restrained, 5 Flee, 6 Stop (return to post), 7 Drive, 8 none.
public static class StateIndex {
    public const int Waypoint = 0;
    public const int Idle = Waypoint;
    public const int PullOver = 2;
    public const int Freeze = 3;
    public const int Restrained = 4;
    public const int Flee = 5;
    public const int Stop = 6;
    public const int Drive = 7;
    public const int ChaseAttack = 11;
}
