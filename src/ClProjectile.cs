using Barebones.MasterServer;

public class ClProjectile : ClUsable {
}
