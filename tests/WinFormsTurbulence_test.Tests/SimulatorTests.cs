/*
 * Runs the main window end to end against simulated aircraft data. Each test writes aircraft state
 * with WriteAircraft, then uses PumpUntil to wait until the labels or LatestIdentity show the
 * result. The tests cover aircraft identity, switching profiles by aircraft mapping, turbulence
 * zone entry and exit, and connection loss and recovery. Like the settings tests, they share
 * static services and run in the "Program" collection.
 */
using System.IO;
using System.Linq;
using WinFormsTurbulence_test;
using Xunit;

[Collection("Program")]
public class SimulatorTests : TestBase
{
    /// <summary>
    /// xUnit creates a new instance for each test, so the sample feeds are written again before
    /// every test.
    /// </summary>
    public SimulatorTests() => WriteSampleFeeds();

    [Fact]
    public void Aircraft_ReachesLatestIdentity_AndUnmappedRunsLive()
    {
        LoadSettings();
        WriteAircraft("Test Jet", 0, 0, 5000, "TJ1", "TESTER", "N100");
        WithMainWindow(main =>
        {
            PumpUntil(() => main.LatestIdentity.Title == "Test Jet", "the aircraft");
            Assert.Equal(("Test Jet", "TJ1", "TESTER", "N100"), main.LatestIdentity);
            Assert.Equal("Aircraft: Test Jet", Text(main, "lblAircraft"));
            // An unmapped aircraft keeps the current profile (here Default) and adds the
            // "(Live/Unmapped)" suffix.
            PumpUntil(() => Text(main, "lblProfile") == "Default (Live/Unmapped)", "the live profile");
        });
    }

    [Fact]
    public void Profiles_SwitchWithMappedAircraft_FindSavedOnes_AndStayWhenAutoSwitchIsOff()
    {
        // Big Jet is mapped by its title to the Heavy profile, which sets cloud intensity to 90.
        LoadSettings("{\"Profiles\":{\"Default\":{},\"Heavy\":{\"CloudMasterIntensityPercent\":90}},\"AircraftProfileMap\":{\"Big Jet\":\"Heavy\"}}");
        WriteAircraft("Big Jet", 0, 0, 5000);
        WithMainWindow(main =>
        {
            PumpUntil(() => Text(main, "lblProfile") == "Heavy", "the mapped profile");
            Assert.Equal(90, SettingsService.Current.CloudMasterIntensityPercent);

            // Saved as SettingsForm's "Save Aircraft Specific Profile" does, from LatestIdentity.
            WriteAircraft("Small Prop", 0, 0, 5000);
            // Switching to an unmapped aircraft keeps Heavy as the base profile in live mode.
            PumpUntil(() => Text(main, "lblProfile") == "Heavy (Live/Unmapped)", "the live profile");
            SettingsService.Update(s => s.CatMasterIntensityPercent = 15);
            var (title, model, type, tail) = main.LatestIdentity;
            // With no mapping mode set, the new profile is named and keyed by the title, which is
            // why "Small Prop" shows as the profile name later.
            SettingsService.SaveActiveSettingsToAircraft(title, model, type, tail, switchActive: true);

            WriteAircraft("Big Jet", 0, 0, 5000);
            PumpUntil(() => Text(main, "lblProfile") == "Heavy", "the mapped profile again");
            WriteAircraft("Small Prop", 0, 0, 5000);
            PumpUntil(() => Text(main, "lblProfile") == "Small Prop", "the saved profile");
            Assert.Equal(15, SettingsService.Current.CatMasterIntensityPercent);

            SettingsService.Config.AutoSwitchProfiles = false;
            WriteAircraft("Big Jet", 0, 0, 5000);
            PumpUntil(() => main.LatestIdentity.Title == "Big Jet", "the next aircraft");
            // DoEvents handles pending UI messages, so any profile label change would appear
            // before the assertion checks that none happened.
            Application.DoEvents();
            Assert.Equal("Small Prop", Text(main, "lblProfile"));
        });
    }

    [Fact]
    public void ZoneStatus_ShowsTheZoneOnlyInsideItsPolygonAndLevels()
    {
        LoadSettings();
        WriteAircraft("Test Jet", 40, -100, 34000);
        WithMainWindow(main =>
        {
            // Latitude 40, longitude -100 at 34000 ft lies inside the sample polygon, and
            // FL240-FL390 means 24000 to 39000 ft.
            PumpUntil(() => Text(main, "lblTurbulence") == "In zone: TURB-HI MOD FL240-FL390", "the zone");

            // Moving to longitude -104 at the same altitude leaves the polygon.
            WriteAircraft("Test Jet", 40, -104, 34000);
            PumpUntil(() => Text(main, "lblTurbulence") == "In zone: none", "leaving the polygon");

            WriteAircraft("Test Jet", 40, -100, 34000);
            PumpUntil(() => Text(main, "lblTurbulence") != "In zone: none", "entering again");
            // At 39500 ft the aircraft is above the FL390 top (39000 ft), so it leaves the zone
            // while still inside the polygon.
            WriteAircraft("Test Jet", 40, -100, 39500);
            PumpUntil(() => Text(main, "lblTurbulence") == "In zone: none", "climbing above the top");
        });
        // The log is read after the window closes, and it must hold both the entry and the exit
        // events.
        var log = LoggingService.GetRecentLogs().ToList();
        Assert.Contains(log, l => l.EndsWith("[Turbulence] Entered TURB-HI MOD FL240-FL390"));
        Assert.Contains(log, l => l.EndsWith("[Turbulence] Left TURB-HI MOD FL240-FL390"));
    }

    [Fact]
    public void Connection_EndsWhenTheSimulatorGoes_AndComesBack()
    {
        LoadSettings();
        WriteAircraft("Test Jet", 0, 0, 5000);
        WithMainWindow(main =>
        {
            PumpUntil(() => Text(main, "lblConnection") == "SimConnect: connected", "the connection");
            // Deleting the aircraft file makes it look as if the simulator has gone away, and
            // writing it again brings the connection back.
            File.Delete(AircraftFile);
            PumpUntil(() => Text(main, "lblConnection") == "SimConnect: not connected", "the disconnection");
            WriteAircraft("Back Jet", 0, 0, 5000);
            PumpUntil(() => main.LatestIdentity.Title == "Back Jet", "the reconnection");
            Assert.Equal("SimConnect: connected", Text(main, "lblConnection"));
        });
    }
}
