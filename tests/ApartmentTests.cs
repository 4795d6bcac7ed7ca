using Xunit;
using static VehicleTests;

// Entering buildings, apartments, invites and furniture.
public class ApartmentTests
{
    [Fact]
    public void BuyEnterLeaveSellApartment()
    {
        string dir = GameProcess.TempDir();
        using (var server = AccountTests.Server(dir))
        using (var c = Play.Client(dir))
        {
            Play.Register(c, "owner");
            Assert.Contains("\"Preview\"", Menu(c, 345, "\"Buy\""));
            Click(c, "Buy", "-900 Money");
            Assert.DoesNotContain("\"Buy\"", Menu(c, 0, "\"Sell\""));
            c.Run("click Enter");
            Menu(c, 15, "\"Exit\"");
            c.Run("click Exit");
            Menu(c, 0, "\"Sell\"");
            Click(c, "Sell", "900 Money");
            Assert.DoesNotContain("\"Sell\"", Menu(c, 0, "\"Buy\""));
        }
    }

    [Fact]
    public void EnterLeaveInviteKickOut()
    {
        string dir = GameProcess.TempDir();
        using (var server = AccountTests.Server(dir))
        using (var owner = Play.Client(dir))
        using (var guest = Play.Client(GameProcess.TempDir()))
        {
            Play.Register(owner, "host");
            Play.Register(guest, "guest");
            Menu(guest, 330, "\"Enter\"");
            guest.Run("click Enter");
            Menu(guest, 30, "\"Exit\"");
            guest.Run("click Exit");
            Menu(guest, 0, "\"Enter\"");
            guest.Run("key Mouse2");
            Menu(owner, 345, "\"Buy\"");
            owner.Run("click Buy");
            Menu(owner, -15, "\"Invite\"");
            owner.Run("click Invite");
            Assert.DoesNotContain("\"Enter\"", Menu(guest, 0, "\"Exit\""));
            guest.Run("key Mouse2");
            Menu(owner, 15, "\"Enter\"");
            owner.Run("click Enter");
            owner.Run("wait 1");
            owner.Run("hold S");
            owner.Run("wait 0.4");
            owner.Run("release S");
            Menu(owner, 0, "\"Kick Out\"");
            owner.Run("click Kick Out");
            Menu(guest, 0, "\"Preview\"");
        }
    }

    [Fact]
    public void FurnitureKeptOverLogOut()
    {
        string dir = GameProcess.TempDir();
        using (var server = AccountTests.Server(dir))
        {
            using (var c = Play.Client(dir))
            {
                Play.Register(c, "decorator");
                Menu(c, 345, "\"Buy\"");
                c.Run("click Buy");
                c.Run("mouse 0 25");
                Menu(c, 0, "\"Furniture\"");
                c.Run("click Furniture");
                Assert.Contains("\"Furniture (0/5)\"", Play.Look(c, "$50"));
                c.Run("click $50");
                Click(c, "Buy & Equip", "1 Chair");
                c.Run("mouse 0 -25");
                Menu(c, 0, "\"Enter\"");
                c.Run("click Enter");
                c.Run("wait 1");
                c.Run("mouse 5 -15");
                c.Run("wait 0.5");
                c.Run("key Mouse0");
                Assert.Contains("-1 Chair", Play.Look(c, "-1 Chair"));
            }
            System.Threading.Thread.Sleep(1000);
            using (var c = Play.Client(dir))
            {
                c.Run("click Confirm");
                Play.Look(c, "clockText");
                Menu(c, 0, "\"Enter\"");
                c.Run("click Enter");
                c.Run("mouse 0 -10");
                Menu(c, 0, "\"Sell\"");
                Click(c, "Sell", "50 Money");
                c.Run("mouse 0 20");
                Menu(c, 0, "\"Furniture\"");
                c.Run("click Furniture");
                Assert.Contains("\"Furniture (0/5)\"", Play.Look(c, "Furniture ("));
            }
        }
    }
}