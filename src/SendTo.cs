// Targets of SvEntity.Send, in the order SvEntity.Initialize registers them.
public static class SendTo {
    public const int Self = 0, Local = 1, LocalOthers = 2, All = 3, AllOthers = 4;
}
