using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

// The tests share the fixed game and master ports: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs a built program (the game or the master stand-in) from its own copy of the build output,
// feeds console commands to its standard input and waits for what it prints.
public sealed class GameProcess : IDisposable
{
    static readonly string build = AppContext.BaseDirectory;
    readonly Process process;
    readonly StringBuilder output = new StringBuilder();
    int mark;
    readonly bool copied;
    public readonly string dir;

    // dir: a folder of the test's own (TempDir()); the build is copied there on first use (and
    // deleted by the process that copied it), so each test has its own data files and saves.
    public GameProcess(string dir, string program, params string[] args)
    {
        this.dir = dir;
        if (!File.Exists(Path.Combine(dir, program + ".dll")))
        {
            copied = true;
            foreach (string f in Directory.GetFiles(build, "*", SearchOption.AllDirectories))
            {
                string to = Path.Combine(dir, Path.GetRelativePath(build, f));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(f, to, true);
            }
        }
        var info = new ProcessStartInfo("dotnet") { WorkingDirectory = dir, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
        info.ArgumentList.Add(Path.Combine(dir, program + ".dll"));
        foreach (string a in args) info.ArgumentList.Add(a);
        info.Environment["GAME_DATA"] = Path.Combine(dir, "persistent");
        process = Process.Start(info);
        process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
        process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
    }

    public static string TempDir()
    {
        string d = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(d);
        return d;
    }

    public string Output { get { lock (output) return output.ToString(); } }

    public bool Exited => process.WaitForExit(0);

    public void Send(string command) => process.StandardInput.WriteLine(command);

    // Waits until the output printed since the last wait contains text; returns that output.
    public string WaitFor(string text, int seconds = 30)
    {
        var watch = Stopwatch.StartNew();
        while (watch.Elapsed.TotalSeconds < seconds)
        {
            lock (output)
            {
                string s = output.ToString();
                int i = s.IndexOf(text, mark, StringComparison.Ordinal);
                if (i >= 0)
                {
                    string seen = s.Substring(mark, i + text.Length - mark);
                    mark = i + text.Length;
                    return seen;
                }
            }
            if (process.HasExited) Thread.Sleep(200);
            Thread.Sleep(50);
        }
        throw new TimeoutException("\"" + text + "\" not printed within " + seconds + " s. Output:\n" + Output.Substring(Math.Max(0, Output.Length - 6000)));
    }

    // Sends a command and waits for the line that the console prints once it has run it.
    public string Run(string command, int seconds = 30)
    {
        Send(command);
        return WaitFor("> " + command, seconds);
    }

    public void Dispose()
    {
        try { if (!process.HasExited) { process.Kill(true); process.WaitForExit(5000); } } catch (InvalidOperationException) { }
        process.Dispose();
        if (copied) try { Directory.Delete(dir, true); } catch (IOException) { }
    }
}
