using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// One class, so that no two tests use UDP port 5556 at once.
public class ProgramTests
{
    static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));

    // Starts the built Program.exe under mono, as a user does; returns its output and exit code.
    static (string, int) Run(params string[] args)
    {
        var start = new ProcessStartInfo("mono", $"\"{Root}/src/bin/Debug/net48/Program.exe\" {string.Join(" ", args)}")
            { RedirectStandardOutput = true };
        using var process = Process.Start(start);
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return (output, process.ExitCode);
    }

    [Fact]
    public void NoArgumentPrintsUsageAndExitsOne()
    {
        Assert.Equal(("KeyNo or ALL\n", 1), Run());
    }

    [Fact]
    public void KeyNoWithNoServicePrintsTimeout()
    {
        Assert.Equal(("Timeout\n", 0), Run("A001"));
    }
}
