using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Points the program's data folder at a temporary one before any of its classes is used, and runs
/// form code on a thread of its own.
/// </summary>
public abstract class TestBase
{
    protected static readonly string TempRoot = Path.Combine(Path.GetTempPath(), "turbulence-tests-" + Guid.NewGuid().ToString("N"));

    static TestBase()
    {
        // Mono takes ApplicationData from XDG_CONFIG_HOME.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(TempRoot, "config"));
    }

    protected static string LogDir => Path.Combine(TempRoot, "config", "MSFSTurbulenceInjector", "Logs");

    /// <summary>
    /// Replaces settings.json and loads it, as the main window does at start.
    /// </summary>
    protected static void LoadSettings(string json = "{}")
    {
        WinFormsTurbulence_test.AppDataService.EnsureAppDataDir();
        File.WriteAllText(WinFormsTurbulence_test.AppDataService.SettingsFilePath, json);
        SettingsService.Load();
    }

    /// <summary>
    /// Runs the body on an STA thread, where the forms get WinForms' synchronization context.
    /// </summary>
    protected static void RunOnUiThread(Action body)
    {
        Exception? error = null;
        var thread = new Thread(() =>
        {
            try { body(); }
            catch (Exception ex) { error = ex; }
        }) { IsBackground = true };
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        if (!thread.Join(TimeSpan.FromSeconds(60)))
            throw new TimeoutException("The UI thread did not finish: a modal box may be open.");
        if (error != null)
            throw new Exception("UI thread failed", error);
    }

    /// <summary>
    /// Handles window messages until the condition holds, or fails after ten seconds.
    /// </summary>
    protected static void PumpUntil(Func<bool> condition, string what)
    {
        var end = DateTime.UtcNow.AddSeconds(10);
        while (!condition())
        {
            if (DateTime.UtcNow > end)
                throw new TimeoutException("Timed out waiting for " + what);
            Application.DoEvents();
            Thread.Sleep(20);
        }
    }
}
