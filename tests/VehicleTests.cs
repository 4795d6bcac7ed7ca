using System;
using Xunit;

// Buying, driving, lockpicking and repairing cars, the siren, the horn and the police car's gun. The cars stand 25 m
// from the spawn: A at 285 degrees, B at 225 (the lockpick lies 3 m out on the way, the toolkit at 255), the police car at 0
// (the way a new player faces); a 3.4 s walk (Out) takes a player from the spawn to about 5 m short of a car, or back.
public class VehicleTests
{
    internal static void Out(GameProcess c) => Play.Walk(c, 3.4f);

    // Walks out to car A, buys it and unlocks it.
    internal static void BuyAndUnlock(GameProcess c)
    {
        Out(c);
        Menu(c, 0, "\"Buy\"");
        c.Run("click Buy");
        Menu(c, 0, "\"Unlock\"");
        c.Run("click Unlock");
    }

    // Turns the player by yaw degrees (mouse X; 3 degrees a unit) and opens the action menu of what it looks at, until it shows text.
    internal static string Menu(GameProcess c, float yaw, string text)
    {
        if (yaw != 0) c.Run("mouse " + (yaw / 3).ToString(System.Globalization.CultureInfo.InvariantCulture) + " 0");
        for (int i = 0; ; i++)
        {
            string look = c.Run("look");
            if (!look.Contains("ActionButton"))
            {
                c.Run("key Mouse2");
                look = c.Run("look");
            }
            if (look.Contains(text)) return look;
            Assert.True(i < 20, look);
            if (look.Contains("ActionButton")) c.Run("key Mouse2");
            c.Run("wait 0.5");
        }
    }

    // Turns the player 15 degrees at a time (two turns at the most), or walks ahead the given seconds at a time, until the action
    // menu of what it looks at shows text.
    static string Seek(GameProcess c, string text, float walk = 0)
    {
        string look = "";
        for (int i = 0; i < 48 && !look.Contains(text); i++)
        {
            if (walk > 0) Play.Walk(c, walk);
            else c.Run("mouse 5 0");
            c.Run("key Mouse2");
            look = c.Run("look");
            if (!look.Contains(text) && look.Contains("ActionButton")) c.Run("key Mouse2");
        }
        return look;
    }

    internal static void Click(GameProcess c, string button, string text)
    {
        c.Run("click " + button);
        Assert.Contains(text, Play.Look(c, text));
    }

    [Fact]
    public void BuyAskValueLockUnlock()
    {
        string dir = GameProcess.TempDir();
        using (var server = AccountTests.Server(dir))
        using (var c = Play.Client(dir))
        {
            Play.Register(c, "buyer");
            c.Run("mouse 95 0");
            Out(c);
            Menu(c, 0, "\"Get Value\"");
            Click(c, "Get Value", "Value: $600");
            Menu(c, 0, "\"Buy\"");
            Click(c, "Buy", "-600 Money");
            Menu(c, 0, "\"Unlock\"");
            c.Run("click Unlock");
            Menu(c, 0, "\"Lock\"");
            c.Run("click Lock");
            Menu(c, 0, "\"Unlock\"");
            c.Run("key Mouse2");
            c.Run("mouse 60 0");
            Out(c);
            c.Run("mouse 40 0");
            Out(c);
            Seek(c, "\"Buy\"");
            Click(c, "Buy", "Not enough funds");
        }
    }

    [Fact]
    public void DriveRideAlongGetOut()
    {
        string dir = GameProcess.TempDir();
        using (var server = AccountTests.Server(dir))
        using (var driver = Play.Client(dir))
        using (var rider = Play.Client(GameProcess.TempDir()))
        using (var watcher = Play.Client(GameProcess.TempDir()))
        {
            Play.Register(driver, "driver");
            Play.Register(rider, "rider");
            Play.Register(watcher, "watcher");
            foreach (var p in new[] { driver, rider, watcher }) p.Run("mouse 95 0");
            BuyAndUnlock(driver);
            // The watcher looks at car A from the side, 22.4 m out at 300 degrees, away from the others' way to it.
            watcher.Run("mouse 5 0");
            Play.Walk(watcher, 4.4f);
            Assert.Contains("\"Passenger\"", Menu(watcher, -75, "\"Drive\""));
            watcher.Run("key Mouse2");
            Menu(driver, 0, "\"Drive\"");
            driver.Run("click Drive");
            Out(rider);
            Assert.DoesNotContain("\"Drive\"", Menu(rider, 0, "\"Passenger\""));
            rider.Run("click Passenger");
            Menu(rider, 0, "\"Get Out\"");
            rider.Run("key Mouse2");
            Play.Walk(driver, 3f);
            Menu(driver, 0, "\"Get Out\"");
            driver.Run("click Get Out");
            Menu(rider, 0, "\"Get Out\"");
            rider.Run("click Get Out");
            Assert.Contains("\"Passenger\"", Seek(rider, "\"Drive\""));
            Assert.DoesNotContain("\"Drive\"", Menu(watcher, 0, "\"Inventory\""));
        }
    }

    [Fact]
    public void LockpickAndRepair()
    {
        string dir = GameProcess.TempDir();
        using (var server = AccountTests.Server(dir))
        using (var c = Play.Client(dir))
        {
            Play.Register(c, "thief");
            Menu(c, 255, "\"Collect\"");
            Click(c, "Collect", "1 Toolkit");
            c.Run("mouse 42.5 0");
            c.Run("hold LeftControl");
            Menu(c, 0, "\"Shop\"");
            c.Run("click Shop");
            foreach (string row in new[] { "201", "200" })
            {
                Play.Look(c, "[Button] " + row + " ");
                Click(c, row, "\"Buy One\"");
                c.Run("click Buy One");
            }
            Play.Look(c, "1 Ammo");
            c.Run("key Escape");
            c.Run("release LeftControl");
            Menu(c, 0, "\"Inventory\"");
            c.Run("click Inventory");
            Play.Look(c, "[Button] 201 ");
            Click(c, "201", "\"Bind Key\"");
            c.Run("click Bind Key");
            c.Run("key Escape");
            c.Run("key Alpha1");
            // Car B, past the lockpick 3 m out on the way to it.
            c.Run("mouse 67.5 0");
            Out(c);
            Assert.DoesNotContain("Lockpick\"", Menu(c, 0, "\"Buy\""));
            c.Run("key Mouse2");
            Play.Look(c, "ammoText \"1/");
            c.Run("wait 1");
            c.Run("key Mouse0");
            Menu(c, 0, "\"Repair\"");
            c.Run("click Repair");
            Assert.Contains("[Text] bar", Play.Look(c, "[Text] bar"));
            c.Run("wait 3.5");
            string look = Menu(c, 0, "\"Buy\"");
            Assert.DoesNotContain("Repair", look);
            Assert.DoesNotContain("[Text] bar", look);
            // Back towards the spawn a step at a time until the lockpick is ahead, then back to car B the same way.
            c.Run("key Mouse2");
            c.Run("mouse 60 0");
            Seek(c, "\"Collect\"", 0.3f);
            Click(c, "Collect", "1 Lockpick");
            c.Run("mouse 60 0");
            Seek(c, "\"Lockpick\"", 0.3f);
            c.Run("click Lockpick");
            Assert.Contains("[Text] bar", Play.Look(c, "[Text] bar"));
            Assert.DoesNotContain("[Text] bar", Menu(c, 0, "\"Drive\""));
        }
    }

    // The police car's driver fires its gun with the Fire key; the shell lands on the target 15 m ahead, which pays the thrower
    // round(distance^1.5): 58 from the driver's seat.
    [Fact]
    public void PoliceCarGunHitsTheTargetAndPays()
    {
        string dir = GameProcess.TempDir();
        using (var server = AccountTests.Server(dir))
        using (var c = Play.Client(dir))
        {
            Play.Register(c, "gunner");
            Out(c);
            Menu(c, 0, "\"Drive\"");
            c.Run("click Drive");
            Menu(c, 0, "\"Get Out\"");
            c.Run("key Mouse2");
            c.Run("key Mouse0");
            Assert.Contains("\"58 Money\"", Play.Look(c, "\"58 Money\""));
        }
    }

    // What a client's speaker played (bytes: 4 a sample; the horn's clip has 800 samples, the siren's 1600).
    static long Heard(string speaker) => System.IO.File.Exists(speaker) ? new System.IO.FileInfo(speaker).Length : 0;

    [Fact]
    public void SirenAndHornReachOthers()
    {
        string dir = GameProcess.TempDir(), speaker = System.IO.Path.Combine(dir, "speaker");
        using (var server = AccountTests.Server(dir))
        using (var driver = Play.Client(dir))
        {
            Environment.SetEnvironmentVariable("SPEAKER", speaker);
            var listener = Play.Client(GameProcess.TempDir());
            Environment.SetEnvironmentVariable("SPEAKER", null);
            using (listener)
            {
                Play.Register(driver, "officer");
                Play.Register(listener, "listener");
                Out(driver);
                Menu(driver, 0, "\"Drive\"");
                driver.Run("click Drive");
                Assert.DoesNotContain("Siren Off", Menu(driver, 0, "\"Siren On\""));
                driver.Run("click Siren On");
                Assert.DoesNotContain("Siren On", Menu(driver, 0, "\"Siren Off\""));
                listener.Run("wait 1");
                Assert.Equal(6400, Heard(speaker));
                driver.Run("click Siren Off");
                Menu(driver, 0, "\"Siren On\"");
                driver.Run("key Mouse2");
                driver.Run("key H");
                listener.Run("wait 1");
                Assert.Equal(9600, Heard(speaker));
                // The horn's clip has played through: it sounds again.
                driver.Run("key H");
                listener.Run("wait 1");
                Assert.Equal(12800, Heard(speaker));
            }
        }
    }
}