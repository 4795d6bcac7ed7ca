/*
 * Starts the game client, and for the title also a master process, each on a fresh temp directory.
 * It drives them with console commands and reads the screen back as look text. Look polls until
 * some expected text shows up, Quit waits for the process to exit, and Title runs one master and
 * client pass for a given version. The settings and controls tests quit and then start a second
 * client on the same directory, which shows that what was stored survives a restart.
 */
using System.Threading;
using Xunit;

// The title menu, settings and controls, driven through the client's console.
public class TitleTests
{
    /// <summary>
    /// Runs look at most 21 times with a 0.5 s wait between tries. It returns as soon as text
    /// shows, or returns the last look anyway, so the caller's assert decides the outcome.
    /// </summary>
    static string Look(GameProcess game, string text)
    {
        for (int i = 0; ; i++)
        {
            string look = game.Run("look");
            if (look.Contains(text) || i == 20) return look;
            game.Run("wait 0.5");
        }
    }

    /// <summary>
    /// Sends the command, then checks Exited every 100 ms, about 10 s in all, before asserting the
    /// process has ended.
    /// </summary>
    static void Quit(GameProcess game, string command = "quit")
    {
        game.Send(command);
        for (int i = 0; i < 100 && !game.Exited; i++) Thread.Sleep(100);
        Assert.True(game.Exited);
    }

    /// <summary>
    /// Starts the client only after the master prints Master listening, then returns the title look
    /// once both the news and the version text have shown. For version 1.0 it returns right away;
    /// for other versions it also opens Credits, comes back and quits with the Quit button.
    /// </summary>
    static string Title(string version)
    {
        string dir = GameProcess.TempDir();
        using (var master = new GameProcess(dir, "Master", "-version", version, "-news", "Fresh news"))
        {
            master.WaitFor("Master listening");
            using (var game = new GameProcess(dir, "Game"))
            {
                string look = Look(game, "Fresh news");
                // The prefix "1.0 matches both the plain version and 1.0->2.0.
                look = Look(game, "versionText \"1.0");
                if (version == "1.0") return look;
                game.Run("click Credits");
                Assert.Contains("[Text] Credits", Look(game, "Credits"));
                game.Run("click Back");
                Assert.Contains("[Button] Quit", game.Run("look"));
                Quit(game, "click Quit");
                return look;
            }
        }
    }

    [Fact]
    public void TitleMenuShowsNewsVersionAndCredits()
    {
        string look = Title("2.0");
        Assert.Contains("newsText \"Fresh news\"", look);
        // With master 2.0 against client 1.0, the version text shows both versions in red,
        // together with the update error.
        Assert.Contains("versionText \"1.0->2.0\" #FF0000", look);
        Assert.Contains("ERROR: Old Version - Must update to play online", look);
        look = Title("1.0");
        Assert.Contains("versionText \"1.0\"", look);
        Assert.DoesNotContain("ERROR", look);
    }

    [Fact]
    public void SettingsAreStoredAndResolutionChanges()
    {
        string dir = GameProcess.TempDir();
        using (var game = new GameProcess(dir, "Game"))
        {
            game.Run("click Settings");
            string look = Look(game, "Confirm");
            Assert.Contains("hSensitivityField \"3\"", look);
            Assert.Contains("volumeField \"0.5\"", look);
            Assert.Contains("fogToggle on", look);
            // Split yields one more piece than there are matches, so subtracting one counts six
            // resolution buttons.
            Assert.Equal(6, look.Split("ClResolutionButton").Length - 1);
            // The current resolution's button is disabled and is followed by its height, refresh
            // and fullscreen labels.
            Assert.Contains("\"1280\" (disabled)\n[Text] heightLabel \"720\"\n[Text] refreshLabel \"60\"\n[Text] fullscreenLabel \"False\"", look);
            game.Run("type hSensitivityField 5");
            game.Run("type volumeField 0.25");
            game.Run("click fogToggle");
            game.Run("click 1920");
            game.Run("click Set Resolution");
            // Waits until 1920 becomes the disabled, current button; after Set Resolution,
            // fullscreen also reads True.
            look = Look(game, "\"1920\" (disabled)");
            Assert.Contains("\"1920\" (disabled)\n[Text] heightLabel \"1080\"\n[Text] refreshLabel \"60\"\n[Text] fullscreenLabel \"True\"", look);
            Assert.DoesNotContain("\"1280\" (disabled)", look);
            game.Run("click Confirm");
            Assert.Contains("[Button] Settings", game.Run("look"));
            Quit(game);
            // A second client on the same directory reads back the stored values; occlusion was
            // not touched and stays on.
            using (var again = new GameProcess(dir, "Game"))
            {
                again.Run("click Settings");
                look = Look(again, "Confirm");
                Assert.Contains("hSensitivityField \"5\"", look);
                Assert.Contains("volumeField \"0.25\"", look);
                Assert.Contains("fogToggle off", look);
                Assert.Contains("occlusionToggle on", look);
            }
        }
    }

    [Fact]
    public void UnparsableSensitivityKeepsTheSensitivity()
    {
        using (var game = new GameProcess(GameProcess.TempDir(), "Game"))
        {
            game.Run("click Settings");
            Look(game, "Confirm");
            // Neither 4x nor y parses, so Confirm keeps 3 and -3, as seen when the menu is
            // reopened.
            game.Run("type hSensitivityField 4x");
            game.Run("type vSensitivityField y");
            game.Run("click Confirm");
            game.Run("click Settings");
            string look = Look(game, "Confirm");
            Assert.Contains("hSensitivityField \"3\"", look);
            Assert.Contains("vSensitivityField \"-3\"", look);
        }
    }

    /// <summary>
    /// Selects the Jump row, starts remapping and presses key, returning the screen right after the
    /// press.
    /// </summary>
    static string Remap(GameProcess game, string key)
    {
        game.Run("click Jump");
        game.Run("click Remap");
        game.Run("key " + key);
        return game.Run("look");
    }

    [Fact]
    public void ControlsAreRemappedAndKept()
    {
        // Matches the Jump button's text followed by its key label line.
        const string jump = "\"Jump\"\n[Text] keyLabel ";
        string dir = GameProcess.TempDir();
        using (var game = new GameProcess(dir, "Game"))
        {
            game.Run("click Controls");
            string look = Look(game, "Defaults");
            Assert.Equal(37, look.Split("ClControlButton").Length - 1);
            Assert.Contains("\"Fire\" (disabled)\n[Text] keyLabel \"Mouse0\"", look);
            // Mouse0 is already Fire's key, so the prompt stays open and Jump keeps Space until K
            // is pressed.
            look = Remap(game, "Mouse0");
            Assert.Contains("Press a key", look);
            Assert.Contains(jump + "\"Space\"", look);
            game.Run("key K");
            look = game.Run("look");
            Assert.DoesNotContain("Press a key", look);
            Assert.Contains(jump + "\"K\"", look);
            // Set Default resets only the selected Jump row back to Space, and Defaults below
            // brings it back to Space as well.
            game.Run("click Jump");
            game.Run("click Set Default");
            Assert.Contains(jump + "\"Space\"", game.Run("look"));
            Assert.Contains(jump + "\"J\"", Remap(game, "J"));
            game.Run("click Defaults");
            Assert.Contains(jump + "\"Space\"", game.Run("look"));
            Assert.Contains(jump + "\"K\"", Remap(game, "K"));
            game.Run("click Confirm");
            Quit(game);
            // The remap to K, confirmed before quitting, is read back by a new client on the same
            // directory.
            using (var again = new GameProcess(dir, "Game"))
            {
                again.Run("click Controls");
                Assert.Contains(jump + "\"K\"", Look(again, "Defaults"));
            }
        }
    }
}
