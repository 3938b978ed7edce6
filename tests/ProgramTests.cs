using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

// One class, so that no two tests use UDP port 5556 at once.
public class ProgramTests : IDisposable
{
    /// <summary>
    /// Four levels above the test output directory; both executables are located by paths from
    /// here.
    /// </summary>
    static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
    Process service;

    // Starts the built Program.exe under mono, as a user does; returns its output and exit code.
    static (string, int) Run(params string[] args)
    {
        var start = new ProcessStartInfo("mono", $"\"{Root}/src/bin/Debug/net48/Program.exe\" {string.Join(" ", args)}")
            { RedirectStandardOutput = true };
        using var process = Process.Start(start);
        // Output is read to the end before waiting, so a full output pipe cannot stall the child
        // before it exits.
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return (output, process.ExitCode);
    }

    // Starts the stand-in service on the given records and waits until it answers.
    void StartService(params string[] records)
    {
        string data = Path.Combine(AppContext.BaseDirectory, "accounts.txt");
        File.WriteAllLines(data, records);
        service = Process.Start("mono", $"\"{Root}/stubs/AccountService/bin/Debug/net48/AccountService.exe\" \"{data}\"");
        using var probe = new UdpClient();
        probe.Client.ReceiveTimeout = 200;
        byte[] request = Encoding.UTF8.GetBytes("GetAccount probe");
        // Each missed reply throws after 200 ms. The filter lets attempts 0 to 49 retry, so the
        // 51st failure propagates and fails the test after about ten seconds. Any reply, even
        // Nodata, counts as ready.
        for (int attempt = 0; ; attempt++)
        {
            probe.Send(request, request.Length, "127.0.0.1", 5556);
            try { IPEndPoint sender = null; probe.Receive(ref sender); return; }
            catch (SocketException) when (attempt < 50) { }
        }
    }

    public void Dispose()
    {
        // xUnit builds a new instance per test, so service is null unless that test started it.
        service?.Kill();
        service?.WaitForExit();
    }

    [Fact]
    public void NoArgumentPrintsUsageAndExitsOne()
    {
        Assert.Equal(("KeyNo or ALL\n", 1), Run());
    }

    [Fact]
    public void KeyNoOrAllWithNoServicePrintsTimeoutAndExitsOne()
    {
        Assert.Equal(("Timeout\n", 1), Run("A001"));
        Assert.Equal(("Timeout\n", 1), Run("ALL"));
    }

    [Fact]
    public void KeyNoPrintsItsRecord()
    {
        StartService("A001,Chen,1200", "A002,Lin,350", "A003,Wang,80");
        Assert.Equal(("A002,Lin,350\n", 0), Run("A002"));
    }

    [Fact]
    public void AllPrintsEveryRecordThenOver()
    {
        StartService("A001,Chen,1200", "A002,Lin,350");
        Assert.Equal(("A001,Chen,1200\nA002,Lin,350\nover\n", 0), Run("ALL"));
    }

    [Fact]
    public void AllRecordWithTooFewFieldsAsksForTheServiceAndResends()
    {
        StartService("A001,Chen,1200", "A002,Lin");
        // The record with too few fields is replaced by a notice line, and printing continues to
        // "over".
        Assert.Equal(("A001,Chen,1200\n請開啟Smart API\nover\n", 0), Run("ALL"));
    }
}
