/*
 * Checks how a stored licence file is read, and how the in-memory log is capped and carried into
 * crash reports, both in the local crash log and in the copy posted to StandInServer.
 */
using System.IO;
using System.Linq;
using WinFormsTurbulence_test;
using Xunit;

[Collection("Program")]
public class LicenseAndLogTests : TestBase
{
    [Fact]
    public void LoadStoredLicense_ReadsFullAndKeyOnlyFiles_AndRejectsOthers()
    {
        AppDataService.EnsureAppDataDir();
        File.WriteAllText(AppDataService.LicenseFilePath, "{\"key\":\"ABC-123\",\"userid\":\"pilot@example.org\"}");
        Assert.Equal(("ABC-123", "pilot@example.org"), LicenseService.LoadStoredLicense());

        File.WriteAllText(AppDataService.LicenseFilePath, "{\"key\":\"ABC-123\"}");
        Assert.Equal(("ABC-123", ""), LicenseService.LoadStoredLicense());

        // A bare key that is not JSON gives null, not a key with an empty user.
        File.WriteAllText(AppDataService.LicenseFilePath, "ABC-123");
        Assert.Null(LicenseService.LoadStoredLicense());
        File.Delete(AppDataService.LicenseFilePath);
    }

    [Fact]
    public void Log_KeepsNewestHundredLines_AndCrashReportWritesThem()
    {
        // 105 entries exceed the 100-line cap by five, so entries 000 to 004 drop out and 005 to
        // 104 remain.
        for (int i = 0; i < 105; i++)
            LoggingService.DebugAddLog($"entry {i:000}.");
        var recent = LoggingService.GetRecentLogs().ToList();
        Assert.Equal(100, recent.Count);
        Assert.EndsWith("entry 104.", recent.Last());
        Assert.DoesNotContain(recent, l => l.EndsWith("entry 004."));

        CrashReporter.PromptAndSendCrashReport(new InvalidOperationException("boom in test"), "UnitTest", silent: true);
        var crashLog = File.ReadAllText(Path.Combine(LogDir, "crash_log.txt"));
        Assert.Contains("Source: UnitTest", crashLog);
        Assert.Contains("boom in test", crashLog);
        Assert.Contains("entry 104.", crashLog);

        // Each POST to /api/crash becomes its own file, so Single also proves the report was sent
        // exactly once.
        var sent = Directory.GetFiles(Path.Combine(ServerData, "crash-reports")).Select(File.ReadAllText).Single();
        Assert.Contains("boom in test", sent);
    }
}
