using BeardedManStudios.Forge.Networking;

public class SvWearable : SvItem {
}
