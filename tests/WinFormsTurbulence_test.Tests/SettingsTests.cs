/*
 * Tests how settings profiles are kept on disk and in memory. A slider on the settings form
 * updates the active profile and writes the settings file at once, but after an unmapped aircraft
 * arrives, edits stay in memory only. Current values can be saved into Default or into an aircraft
 * profile keyed by model. Load falls back safely on missing, invalid, malformed and incomplete
 * files. All tests share the static SettingsService state and one settings file, so they run in
 * the "Program" collection, which keeps xUnit from running them alongside each other.
 */
using System.IO;
using System.Linq;
using MSFSTurbulenceInjector;
using WinFormsTurbulence_test;
using Xunit;

[Collection("Program")]
public class SettingsTests : TestBase
{
    /// <summary>
    /// The path is read again on every access, so it always matches the path the service currently
    /// uses.
    /// </summary>
    private static string SettingsFile => AppDataService.SettingsFilePath;

    [Fact]
    public void Slider_SavesActiveProfile_ButStaysInMemoryInLiveMode()
    {
        LoadSettings();
        WriteSampleFeeds();
        // With no aircraft file, no aircraft context is reported, so the first slider change below
        // is still saved to disk.
        File.Delete(AircraftFile);
        WithMainWindow(main =>
        {
            ((Button)main.Controls["btnSettings"]).PerformClick();
            // The settings button opens the form as a form owned by the main window, so it is
            // found through OwnedForms.
            var form = main.OwnedForms.OfType<SettingsForm>().Single();

            ((TrackBar)form.Controls["tbCloudMasterIntensity"]).Value = 70;
            Assert.Equal(70, SettingsService.Current.CloudMasterIntensityPercent);
            // The file is written as soon as the slider moves, and the check expects the key and
            // value in the format shown here.
            Assert.Contains("\"CloudMasterIntensityPercent\": 70", File.ReadAllText(SettingsFile));

            // An unmapped title with empty model, type and tail switches to live mode, so the file
            // contents are captured before the next edit.
            SettingsService.OnAircraftContextChanged("Unmapped Jet", "", "", "");
            var saved = File.ReadAllText(SettingsFile);
            ((TrackBar)form.Controls["tbCATMasterIntensity"]).Value = 20;
            Assert.Equal(20, SettingsService.Current.CatMasterIntensityPercent);
            // The earlier value 70 carries over into live mode, while the CAT edit to 20 stays out
            // of the Default profile (still 50) and out of the file.
            Assert.Equal(70, SettingsService.Current.CloudMasterIntensityPercent);
            Assert.Equal(50, SettingsService.Config.Profiles["Default"].CatMasterIntensityPercent);
            Assert.Equal(saved, File.ReadAllText(SettingsFile));
            form.Close();
        });
    }

    [Fact]
    public void SaveAsDefault_And_SaveAircraftProfile_MapUnderMappingModeAndSwitch()
    {
        LoadSettings();
        SettingsService.OnAircraftContextChanged("A320 Neo", "A20N", "AIRBUS", "N123");
        SettingsService.Update(s => s.CloudMasterIntensityPercent = 80);
        // Edits made for an aircraft do not reach Default until SaveCurrentIntoDefault copies them
        // in.
        Assert.Equal(50, SettingsService.Config.Profiles["Default"].CloudMasterIntensityPercent);

        SettingsService.SaveCurrentIntoDefault();
        Assert.Equal(80, SettingsService.Config.Profiles["Default"].CloudMasterIntensityPercent);

        // In Model mode the key is the model "A20N" rather than the title, and the new profile
        // takes that key as its name.
        SettingsService.Config.MappingMode = MappingKeyMode.Model;
        SettingsService.Update(s => s.LlwsMasterIntensityPercent = 10);
        var name = SettingsService.SaveActiveSettingsToAircraft("A320 Neo", "A20N", "AIRBUS", "N123", switchActive: true);
        Assert.Equal("A20N", name);
        Assert.Equal("A20N", SettingsService.GetActiveProfileDisplayName());

        // Reloading from disk shows that the mapping, the active name and both values (LLWS 10 and
        // the copied cloud 80) were saved.
        SettingsService.Load();
        Assert.Equal("A20N", SettingsService.Config.ActiveProfile);
        Assert.Equal("A20N", SettingsService.Config.AircraftProfileMap["A20N"]);
        Assert.Equal(10, SettingsService.Current.LlwsMasterIntensityPercent);
        Assert.Equal(80, SettingsService.Current.CloudMasterIntensityPercent);
        Assert.Equal(80, SettingsService.Config.Profiles["Default"].CloudMasterIntensityPercent);
    }

    [Fact]
    public void Load_FallsBackOnMissingInvalidAndIncompleteFiles()
    {
        // A missing file keeps what is in memory and writes nothing.
        LoadSettings("{\"ActiveProfile\":\"Heavy\",\"Profiles\":{\"Default\":{},\"Heavy\":{}}}");
        File.Delete(SettingsFile);
        SettingsService.Load();
        Assert.Equal("Heavy", SettingsService.Config.ActiveProfile);
        Assert.False(File.Exists(SettingsFile));

        // An invalid file gives defaults that are not saved.
        LoadSettings("not json");
        // A file that cannot be parsed leaves only the Default profile, and the bad text stays on
        // disk untouched.
        Assert.Equal(new[] { "Default" }, SettingsService.Config.Profiles.Keys);
        Assert.Equal("not json", File.ReadAllText(SettingsFile));

        // A malformed value gives defaults too, and the unreadable file survives the next save.
        const string Malformed = "{\"Profiles\":{\"Heavy\":{\"CloudMasterIntensityPercent\":\"high\"}}}";
        LoadSettings(Malformed);
        SettingsService.Update(s => s.CatMasterIntensityPercent = 30);
        // Update triggers a save, and the unreadable text is copied to a ".bad" file beside the
        // settings file before it is overwritten.
        Assert.Equal(Malformed, File.ReadAllText(SettingsFile + ".bad"));

        // A file without Default gets one, saved at once.
        LoadSettings("{\"ActiveProfile\":\"Heavy\",\"Profiles\":{\"Heavy\":{\"CloudMasterIntensityPercent\":10}}}");
        Assert.Equal(10, SettingsService.Current.CloudMasterIntensityPercent);
        Assert.Contains("\"Default\"", File.ReadAllText(SettingsFile));

        // An active name that no longer exists falls back to Default.
        LoadSettings("{\"ActiveProfile\":\"Gone\"}");
        // An empty profile map still gets Default, and the unknown active name "Gone" is replaced
        // by it.
        Assert.Equal("Default", SettingsService.Config.ActiveProfile);
    }
}
