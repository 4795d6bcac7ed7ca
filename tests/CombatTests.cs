using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;
using static Play;

// Movement, equipment and combat between two clients: the gun store stands beside the spawn (22.5 degrees
// right, below eye height); rows are sort indices: 200 ammo, 201 pistol, 202 bat, 204 grenade, 206 mine,
// 210 medkit, 211 defibrillator, 212 vest, 213 handcuffs. A steps ahead of B, who stays on the spawn.
public class CombatTests
{
    static void Game(Action<GameProcess, GameProcess, string> test, bool voice = false)
    {
        string dir = GameProcess.TempDir(), speaker = Path.Combine(dir, "speaker.raw");
        using (var server = Play.Server(dir))
        {
            GameProcess a = null, b = null;
            try
            {
                Environment.SetEnvironmentVariable("MICROPHONE", voice ? "tone" : null);
                a = Play.Client(dir);
                Environment.SetEnvironmentVariable("MICROPHONE", null);
                Environment.SetEnvironmentVariable("SPEAKER", voice ? speaker : null);
                b = Play.Client(dir);
                Environment.SetEnvironmentVariable("SPEAKER", null);
                Play.Register(a, "alice");
                Play.Register(b, "bob");
                test(a, b, dir);
            }
            finally { a?.Dispose(); b?.Dispose(); }
        }
    }

    // Opens the action menu of what the player looks at until it offers the action; returns the look (the menu stays open).
    static string Menu(GameProcess p, string action)
    {
        for (int i = 0; ; i++)
        {
            string look = p.Run("look");
            if (!look.Contains("ActionButton"))
            {
                p.Run("key Mouse2");
                look = p.Run("look");
            }
            if (look.Contains("\"" + action + "\"") || i == 20) return look;
            if (look.Contains("ActionButton")) p.Run("key Mouse2");
            p.Run("wait 0.3");
        }
    }

    static void Act(GameProcess p, string action)
    {
        Assert.Contains("\"" + action + "\"", Menu(p, action));
        p.Run("click " + action);
    }

    static string Wait(GameProcess p, string text)
    {
        string look = Play.Look(p, text);
        Assert.True(look.Contains(text), text + " not in:" + look);
        return look;
    }

    static void Rows(GameProcess p, string row, int count)
    {
        for (int i = 0; ; i++)
        {
            int n = p.Run("look").Split("[Button] " + row + " ").Length - 1;
            if (n == count) return;
            Assert.True(i < 20, row + " rows: " + n);
            p.Run("wait 0.3");
        }
    }

    // Buys "row count name" items at the gun store and binds rows to the keys 1-4 in order.
    static void Arm(GameProcess p, string[] buy, params string[] bind)
    {
        p.Run("mouse 7.5 0");
        p.Run("hold LeftControl");
        Act(p, "Shop");
        foreach (string spec in buy)
        {
            string[] s = spec.Split(' ');
            Item(p, s[0], "Buy X");
            p.Run("type inputField " + s[1]);
            p.Run("click okayButton");
            Wait(p, "\"" + s[1] + " " + s[2] + "\"");
        }
        p.Run("key Escape");
        p.Run("release LeftControl");
        Act(p, "Inventory");
        foreach (string row in bind)
            Item(p, row, "Bind Key");
        p.Run("key Escape");
        p.Run("mouse -7.5 0");
    }

    [Fact]
    public void MovementJumpAndCrouchReachTheOther()
    {
        Game((a, b, dir) =>
        {
            Ahead(a);
            Assert.Contains("\"Trade\"", Menu(b, "Trade"));
            b.Run("key Mouse2");
            a.Run("hold LeftControl");
            Assert.Contains("\"Collect\"", Menu(b, "Collect"));
            b.Run("key Mouse2");
            bool seen = false;
            for (int i = 0; i < 5 && !seen; i++)
            {
                a.Run("key Space");
                b.Run("wait 0.4");
                b.Run("key Mouse2");
                seen = b.Run("look").Contains("\"Trade\"");
                b.Run("key Mouse2");
                b.Run("wait 1");
            }
            Assert.True(seen, "the jump never showed");
            a.Run("release LeftControl");
            Assert.Contains("\"Trade\"", Menu(b, "Trade"));
            b.Run("key Mouse2");
            a.Run("hold D");
            a.Run("wait 0.5");
            a.Run("release D");
            Assert.Contains("\"Collect\"", Menu(b, "Collect"));
        });
    }

    [Fact]
    public void HotkeysBindUnbindPutOnTakeOff()
    {
        Game((a, b, dir) =>
        {
            Arm(a, new[] { "201 1 Pistol", "200 12 Ammo", "212 1 Vest" }, "201");
            a.Run("key Alpha1");
            Wait(a, "ammoText \"12/0\"");
            a.Run("key Alpha5");
            Wait(a, "ammoText \"\"");
            a.Run("mouse 7.5 0");
            Act(a, "Inventory");
            Rows(a, "201", 2);
            Item(a, "201", "Unbind Key");
            Rows(a, "201", 1);
            Item(a, "212", "Put On");
            Rows(a, "212", 2);
            Item(a, "212", "Take Off");
            Rows(a, "212", 1);
            a.Run("key Escape");
            a.Run("key Alpha1");
            a.Run("wait 1");
            Assert.Contains("ammoText \"\"", a.Run("look"));
        });
    }

    // bob holds up his hands before alice comes in: she sees him as the server has him from the start.
    [Fact]
    public void LaterPlayerSeesWhatOthersHold()
    {
        string dir = GameProcess.TempDir();
        using (var server = Play.Server(dir))
        using (var b = Play.Client(dir))
        {
            Play.Register(b, "bob");
            Ahead(b);
            b.Run("key Alpha6");
            using (var a = Play.Client(dir))
            {
                Play.Register(a, "alice");
                Assert.Contains("\"Search\"", Menu(a, "Search"));
            }
        }
    }

    [Fact]
    public void CameraModesAndScreenshots()
    {
        Game((a, b, dir) =>
        {
            string shots = Path.Combine(dir, "Data", "Screenshots");
            for (int i = 0; i < 3; i++)
            {
                a.Run("key Home");
                a.Run("wait 0.5");
                Assert.True(File.Exists(Path.Combine(shots, i + ".png")), "screenshot " + i);
                a.Run("key C");
            }
            Assert.Contains("clockText", a.Run("look"));
            Assert.DoesNotContain("at MainCamera", a.Output);
        });
    }

    [Fact]
    public void ZoomInAndOutKeepsTheAim()
    {
        // b aims at the gun store's shopkeeper (which stands still), crouched, before and after the zoom.
        Game((a, b, dir) =>
        {
            b.Run("mouse 7.5 0");
            b.Run("hold LeftControl");
            Act(b, "Shop");
            b.Run("key Escape");
            b.Run("hold Mouse1");
            b.Run("wait 1");
            b.Run("release Mouse1");
            b.Run("wait 1");
            Assert.Contains("\"Shop\"", Menu(b, "Shop"));
        });
    }

    [Fact]
    public void ShotLowersTheOthersHealth()
    {
        Game((a, b, dir) =>
        {
            Arm(b, new[] { "201 1 Pistol", "200 24 Ammo" }, "201");
            b.Run("key Alpha1");
            Ahead(a);
            Assert.Contains("\"Trade\"", Menu(b, "Trade"));
            b.Run("key Mouse2");
            b.Run("key Mouse0");
            Wait(b, "ammoText \"11/12\"");
            Wait(a, "HP \"75\"");
        });
    }

    [Fact]
    public void ReloadRefillsTheClipFromAmmo()
    {
        Game((a, b, dir) =>
        {
            Arm(b, new[] { "201 1 Pistol", "200 20 Ammo" }, "201");
            b.Run("key Alpha1");
            Wait(b, "ammoText \"12/8\"");
            b.Run("wait 1");
            for (int i = 0; i < 3; i++)
            {
                b.Run("key Mouse0");
                b.Run("wait 0.4");
            }
            Wait(b, "ammoText \"9/8\"");
            b.Run("key R");
            Wait(b, "ammoText \"12/5\"");
        });
    }

    [Fact]
    public void GrenadeAndMineExplodeAndDamageNearby()
    {
        Game((a, b, dir) =>
        {
            Arm(b, new[] { "204 1 Grenade", "206 1 Mine" }, "204", "206");
            Ahead(a);
            b.Run("key Alpha1");
            b.Run("wait 1");
            b.Run("key Mouse0");
            float hp = Hp(a, h => h < 100);
            Assert.InRange(hp, 50, 80);
            Assert.InRange(Hp(b, h => h < 100), 70, 99);
            b.Run("key Alpha2");
            b.Run("wait 1");
            b.Run("key Mouse0");
            b.Run("wait 3");
            Walk(a, 1f);
            Assert.True(Hp(a, h => h < hp) < hp - 20, "the mine did not hurt");
        });
    }

    [Fact]
    public void MedkitHealsAndDefibrillatorRevives()
    {
        Game((a, b, dir) =>
        {
            Arm(b, new[] { "202 1 Bat", "210 1 Medkit", "211 1 Defibrillator" }, "202", "210", "211");
            Ahead(a);
            b.Run("key Alpha1");
            b.Run("wait 1");
            Assert.Contains("\"Trade\"", Menu(b, "Trade"));
            b.Run("key Mouse2");
            b.Run("key Mouse0");
            Wait(a, "HP \"80\"");
            Assert.Contains("\"Collect\"", Menu(b, "Collect"));
            b.Run("key Mouse2");
            b.Run("mouse 0 -20");
            b.Run("key Alpha2");
            b.Run("wait 1");
            b.Run("key Mouse0");
            Wait(a, "HP \"100\"");
            b.Run("key Alpha3");
            b.Run("wait 1");
            b.Run("key Mouse0");
            b.Run("wait 3");
            b.Run("mouse 0 20");
            Assert.Contains("\"Trade\"", Menu(b, "Trade"));
        });
    }

    [Fact]
    public void DeathMurderRespawnAndSuicide()
    {
        Game((a, b, dir) =>
        {
            Arm(b, new[] { "201 1 Pistol", "200 12 Ammo", "213 1 Handcuffs" }, "201", "213");
            b.Run("key Alpha1");
            Ahead(a);
            Assert.Contains("\"Trade\"", Menu(b, "Trade"));
            b.Run("key Mouse2");
            for (int i = 0; i < 4; i++)
            {
                b.Run("key Mouse0");
                b.Run("wait 0.4");
            }
            Wait(a, "HP \"0\"");
            Wait(a, "bob murdered alice");
            Wait(b, "bob murdered alice");
            a.Run("key Escape");
            a.Run("click Suicide");
            Wait(a, "Already dead");
            a.Run("key Escape");
            a.Run("wait 10");
            Wait(a, "HP \"100\"");
            Ahead(a);
            Assert.Contains("\"Trade\"", Menu(b, "Trade"));
            b.Run("key Mouse2");
            b.Run("key Alpha2");
            b.Run("wait 1");
            b.Run("key Mouse0");
            b.Run("wait 1");
            a.Run("key Escape");
            a.Run("click Suicide");
            Wait(a, "Cannot suicide when cuffed");
            b.Run("key Escape");
            b.Run("click Suicide");
            Wait(b, "HP \"0\"");
        });
    }

    [Fact]
    public void VoiceReachesTheNearbyPlayerAsAudio()
    {
        Game((a, b, dir) =>
        {
            a.Run("hold V");
            a.Run("wait 1");
            a.Run("release V");
            b.Run("wait 1");
            byte[] raw = File.ReadAllBytes(Path.Combine(dir, "speaker.raw"));
            double sum = 0;
            for (int i = 0; i < raw.Length; i += 4)
                sum += Math.Pow(BitConverter.ToSingle(raw, i), 2);
            Assert.True(raw.Length / 4 > 4000, "samples: " + raw.Length / 4);
            Assert.True(Math.Sqrt(sum / (raw.Length / 4)) > 0.1, "silent");
        }, true);
    }
}
