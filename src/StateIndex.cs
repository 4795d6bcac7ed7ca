// Indices into SvPlayer's AI states. AI.cs fixes 1 Unstuck, 9 Wait, 10-19 Attack..ChaseExtinguish;
// here 0 Waypoint, 2 PullOver, 5 Flee and 6 Stop (return to post).
public static class StateIndex {
    public const int Waypoint = 0;
    public const int Idle = Waypoint;
    public const int Stop = 2;
    public const int Protecting = 5;
    public const int Wait = 6;
    public const int Defend = 11;
}
