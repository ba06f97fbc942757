/*
 * Drives the zone, update and licence services, the main window and the program's entry point
 * against StandInServer and the simulator file, which helpers such as WriteServerFile and
 * WriteAircraft fill. Zone tests give crafted JSON to a fresh TurbulenceZoneService and compare
 * levels, severities and label counts, while window tests run forms on the UI thread and poll
 * them. The shared "Program" collection keeps these tests and LicenseAndLogTests from running in
 * parallel, since they share the server, its data folder and the licence file.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using WinFormsTurbulence_test;
using WinFormsTurbulence_test.Services;
using Xunit;

[Collection("Program")]
public class ServerTests : TestBase
{
    [Fact]
    public void Zones_AllThreeFeedsLoadInOrder_WithTheCountsTheLabelsShow()
    {
        LoadSettings();
        WriteSampleFeeds();
        // Inside the US SIGMET, which is only kept when the G-AIRMET feed is loaded first.
        WriteAircraft("Test Jet", 45, -120, 30000);
        WithMainWindow(main =>
        {
            // 30000 ft is FL300, inside the SIGMET's FL280-FL410.
            PumpUntil(() => Text(main, "lblTurbulence") == "In zone: TURB SEV FL280-FL410", "the US SIGMET zone");
            Assert.Equal("Turbulence AIRMET Zones: 2", Text(main, "lblZones"));
            Assert.Equal("LLWS Zones: 1", Text(main, "lblLlwsZones"));
            Assert.Equal("International Turbulence Zones: 1", Text(main, "lblIntZones"));
            Assert.Equal("US Turb SIGMET Zones: 1", Text(main, "lblSigZones"));
        });
    }

    [Fact]
    public async Task GAirmet_ParsesLevelsAndSeverity_AndSkipsOtherHazardsAndShortPolygons()
    {
        WriteServerFile("gairmet.json", "[" + Area(10, 10, "\"hazard\":\"TURB-HI\",\"severity\":\"sev\",\"base\":24000,\"top\":\"39000\"") + ","
            + Area(20, 20, "\"hazard\":\"TURB-LO\",\"base\":\"SFC\",\"top\":18000") + ","
            + Area(30, 30, "\"hazard\":\"LLWS\",\"severity\":\"SEV\",\"base\":10000,\"top\":20000") + ","
            + Area(40, 40, "\"hazard\":\"ICE\"") + ","
            + "{\"hazard\":\"TURB-HI\",\"coords\":[{\"lat\":1,\"lon\":1},{\"lat\":2,\"lon\":2}]}]");
        var service = new TurbulenceZoneService();
        string? airmets = null, llws = null;
        service.OnZoneUpdateStatus = s => airmets = s;
        service.OnLLWSZoneUpdateStatus = s => llws = s;

        await service.RefreshZonesAsync();

        // Levels become hundreds of feet, so 24000 gives 240 and SFC gives 0. Severity is
        // upper-cased, or MOD when absent. The LLWS area shows LLWS 0-60 despite its SEV, 10000
        // and 20000. The ICE area and the two-point polygon are left out, and the AIRMET count
        // covers only the two TURB zones.
        Assert.Equal(new[] { "TURB-HI SEV 240-390", "TURB-LO MOD 0-180", "LLWS LLWS 0-60" },
            service.GetZones().Select(z => $"{z.Hazard} {z.Severity} {z.MinFlightLevel}-{z.MaxFlightLevel}"));
        Assert.Equal("Turbulence AIRMET Zones: 2", airmets);
        Assert.Equal("LLWS Zones: 1", llws);
    }

    [Fact]
    public async Task Sigmets_TakeSeverityFromQualifierAndUsLevel_AndAnEmptyUsFeedCountsZero()
    {
        WriteServerFile("isigmet.json", "[" + Area(10, 10, "\"qualifier\":\"sev\",\"base\":\"30000\",\"top\":40000,\"rawSigmet\":\"RAW INT\"") + ","
            + Area(20, 20, "\"hazard\":\"TURB\"") + "]");
        WriteServerFile("airsigmet.json", "[" + Area(30, 30, "\"altitudeLo1\":\"28000\",\"altitudeHi1\":41000,\"severity\":5,\"rawAirSigmet\":\"RAW US\"") + ","
            + Area(40, 40, "\"severity\":4") + "]");
        var service = new TurbulenceZoneService();
        string? us = null;
        service.OnSIGZoneUpdateStatus = s => us = s;

        await service.RefreshInternationalZonesAsync();
        await service.RefreshUSSigmetZonesAsync();

        // Missing levels and severity give MOD 0-600 in both feeds. The international qualifier
        // sev gives SEV. A US severity of 5 gives SEV, while 4 gives MOD.
        Assert.Equal(new[] { "SEV 300-400 RAW INT", "MOD 0-600 ", "SEV 280-410 RAW US", "MOD 0-600 " },
            service.GetZones().Select(z => $"{z.Severity} {z.MinFlightLevel}-{z.MaxFlightLevel} {z.RawSigmet}"));
        Assert.Equal("US Turb SIGMET Zones: 2", us);

        // An empty US feed resets the label count to 0, yet the four zones already loaded stay in
        // GetZones.
        WriteServerFile("airsigmet.json", "[]");
        await service.RefreshUSSigmetZonesAsync();
        Assert.Equal("US Turb SIGMET Zones: 0", us);
        Assert.Equal(4, service.GetZones().Count);
    }

    [Fact]
    public async Task AFailedFeed_LeavesTheZones_AndLogsAnError()
    {
        WriteSampleFeeds();
        var service = new TurbulenceZoneService();
        await service.RefreshZonesAsync();
        var zones = service.GetZones().ToList();

        // With the file gone StandInServer answers 404, so this refresh fails.
        File.Delete(Path.Combine(ServerData, "gairmet.json"));
        await service.RefreshZonesAsync();

        Assert.Equal(zones, service.GetZones());
        Assert.Contains("[Zone Error] Failed:", LoggingService.GetRecentLogs().Last());
    }

    [Fact]
    public async Task Update_ReadsTheVersion_AndDownloadsTheInstaller()
    {
        WriteServerFile("files/version.txt", "9.1.2.3\n");
        WriteServerFile("files/MSFSTurbALPHA.exe", "#!/bin/sh\nexit 0\n");
        // The trailing newline in version.txt does not stop it parsing as 9.1.2.3.
        Assert.Equal(new Version(9, 1, 2, 3), await UpdaterService.GetLatestVersionAsync());

        // The downloaded installer is started, so the file it is written into is made executable first.
        var installer = Path.Combine(TempRoot, "config", "NORTENEXAcars", "NORTENEXAcarsSetup.exe");
        Directory.CreateDirectory(Path.GetDirectoryName(installer)!);
        File.WriteAllText(installer, "");
        Process.Start("chmod", $"+x \"{installer}\"")!.WaitForExit();
        await Task.Run(UpdaterService.DownloadAndInstallAsync);
        Assert.Equal("#!/bin/sh\nexit 0\n", File.ReadAllText(installer));

        // The server now advertises the running assembly's own version, so later update checks
        // find nothing newer.
        WriteServerFile("files/version.txt", typeof(Form1).Assembly.GetName().Version.ToString());
        // Its Application.Exit posts a quit message to the UI thread, which would end the next modal loop.
        RunOnUiThread(Application.DoEvents);
    }

    [Fact]
    public async Task Licence_ServerRefusesActivationAndDeactivation_AndActivateThrowsWithoutServer()
    {
        File.Delete(AppDataService.LicenseFilePath);
        Assert.False(await LicenseService.ActivateAsync("ABCD-1234", "pilot@example.org"));
        Assert.False(await LicenseService.DeactivateAsync("ABCD-1234", "pilot@example.org"));
        Assert.False(File.Exists(AppDataService.LicenseFilePath));

        // With the server stopped, activation throws instead of returning false, so a refusal and
        // an unreachable server differ. The finally block restarts the server for the tests that
        // follow.
        StopServer();
        try
        {
            await Assert.ThrowsAnyAsync<Exception>(() => LicenseService.ActivateAsync("ABCD-1234", "pilot@example.org"));
        }
        finally
        {
            StartServer();
        }
    }

    [Fact]
    public void Start_WithAStoredLicenceTheServerRefuses_ShowsThePromptAndEndsWithoutTheMainWindow()
    {
        AppDataService.EnsureAppDataDir();
        File.WriteAllText(AppDataService.LicenseFilePath, "{\"key\":\"ABCD-1234\",\"userid\":\"pilot@example.org\"}");
        bool mainWindowOpened = false;
        // Runs the program's own Main on the UI thread, as on a real start.
        var main = StartOnUiThread(() => typeof(Form1).Assembly.EntryPoint.Invoke(null, null));

        var end = DateTime.UtcNow.AddSeconds(30);
        LicensePromptForm? prompt = null;
        // Polls every 100 ms for up to 30 s. mainWindowOpened keeps any sighting of Form1, since
        // it could open and close between polls.
        while (prompt == null && DateTime.UtcNow < end)
        {
            Thread.Sleep(100);
            var forms = Application.OpenForms.Cast<Form>().ToList();
            mainWindowOpened |= forms.OfType<Form1>().Any();
            prompt = forms.OfType<LicensePromptForm>().FirstOrDefault(f => f.IsHandleCreated);
        }
        Assert.True(prompt != null, main.Exception?.ToString() ?? $"no prompt; main done={main.IsCompleted}");
        // The form belongs to the UI thread, so its key is read through Invoke; the prompt comes
        // up filled with the stored key.
        Assert.Equal("ABCD-1234", prompt!.Invoke(new Func<string>(() => prompt.EnteredKey)));

        prompt.Invoke(new Action(prompt.Close));
        // Closing the prompt must let Main return, with Form1 seen at no poll.
        Assert.True(main.Wait(TimeSpan.FromSeconds(10)), "Main did not end after the prompt closed");
        Assert.False(mainWindowOpened);
        File.Delete(AppDataService.LicenseFilePath);
    }
}
