using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using WinFormsTurbulence_test;
using Xunit;

/// <summary>
/// All tests share one collection, so they run one after another; the stand-in server stops after the last.
/// </summary>
[CollectionDefinition("Program")]
public class ProgramCollection : ICollectionFixture<TestBase.ServerStop>
{
}

/// <summary>
/// Before any class of the program is used: points its data folder at a temporary one, starts the
/// stand-in server with a data folder of its own and points the program's server URLs and the
/// simulator stand-in file there. Form code runs on a thread of its own.
/// </summary>
public abstract class TestBase
{
    protected static readonly string TempRoot = Path.Combine(Path.GetTempPath(), "turbulence-tests-" + Guid.NewGuid().ToString("N"));
    protected static readonly string ServerData = Path.Combine(TempRoot, "server");
    protected static readonly string AircraftFile = Path.Combine(TempRoot, "aircraft.txt");
    protected static readonly int Port = FreePort();
    private static Process? _server;

    static TestBase()
    {
        // Mono takes ApplicationData from XDG_CONFIG_HOME.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(TempRoot, "config"));
        Environment.SetEnvironmentVariable("TURBULENCE_WEATHER_URL", $"http://127.0.0.1:{Port}");
        Environment.SetEnvironmentVariable("TURBULENCE_UPDATES_URL", $"http://127.0.0.1:{Port}/files");
        Environment.SetEnvironmentVariable("TURBULENCE_LICENSE_URL", $"http://127.0.0.1:{Port}/api");
        Environment.SetEnvironmentVariable("TURBULENCE_CRASH_URL", $"http://127.0.0.1:{Port}/api/crash");
        Environment.SetEnvironmentVariable("SIMCONNECT_STANDIN_FILE", AircraftFile);

        // The program's own version, so the silent update check at start finds nothing to offer.
        WriteServerFile("files/version.txt", typeof(Form1).Assembly.GetName().Version.ToString());
        StartServer();
    }

    public sealed class ServerStop : IDisposable
    {
        public void Dispose()
        {
            StopServer();
            try { Directory.Delete(TempRoot, true); }
            catch (IOException) { }
        }
    }

    protected static string LogDir => Path.Combine(TempRoot, "config", "MSFSTurbulenceInjector", "Logs");

    private static int FreePort()
    {
        var listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    protected static void StartServer()
    {
        var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StandInServer.exe");
        _server = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" {Port} \"{ServerData}\"") { UseShellExecute = false });
        var end = DateTime.UtcNow.AddSeconds(20);
        while (true)
        {
            try
            {
                using var client = new TcpClient("127.0.0.1", Port);
                return;
            }
            catch (SocketException) when (DateTime.UtcNow < end)
            {
                Thread.Sleep(100);
            }
        }
    }

    protected static void StopServer()
    {
        if (_server != null && !_server.HasExited)
        {
            _server.Kill();
            _server.WaitForExit();
        }
    }

    protected static void WriteServerFile(string name, string content)
    {
        var path = Path.Combine(ServerData, name);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, content);
    }

    /// <summary>
    /// A feed area whose polygon is a 2-degree square centred on the point, plus the given members.
    /// </summary>
    protected static string Area(double lat, double lon, string members)
    {
        string P(double la, double lo) => string.Format(CultureInfo.InvariantCulture, "{{\"lat\":{0},\"lon\":{1}}}", la, lo);
        return $"{{{members},\"coords\":[{P(lat - 1, lon - 1)},{P(lat + 1, lon - 1)},{P(lat + 1, lon + 1)},{P(lat - 1, lon + 1)}]}}";
    }

    /// <summary>
    /// The three feeds the main window loads: two G-AIRMET turbulence areas and one LLWS area, one
    /// international and one US SIGMET.
    /// </summary>
    protected static void WriteSampleFeeds()
    {
        WriteServerFile("gairmet.json", "[" + Area(40, -100, "\"hazard\":\"TURB-HI\",\"severity\":\"MOD\",\"base\":24000,\"top\":39000") + ","
            + Area(35, -88, "\"hazard\":\"TURB-LO\",\"base\":\"SFC\",\"top\":18000") + ","
            + Area(33, -97, "\"hazard\":\"LLWS\"") + "]");
        WriteServerFile("isigmet.json", "[" + Area(52, 0, "\"qualifier\":\"SEV\",\"hazard\":\"TURB\",\"base\":30000,\"top\":40000") + "]");
        WriteServerFile("airsigmet.json", "[" + Area(45, -120, "\"altitudeLo1\":28000,\"altitudeHi1\":41000,\"severity\":5") + "]");
    }

    protected static void WriteAircraft(string title, double lat, double lon, double altitudeFeet, string model = "M", string type = "T", string tail = "N1")
    {
        File.WriteAllText(AircraftFile, string.Format(CultureInfo.InvariantCulture,
            "TITLE={0}\nATC MODEL={1}\nATC TYPE={2}\nATC ID={3}\nPLANE LATITUDE={4}\nPLANE LONGITUDE={5}\nPLANE ALTITUDE={6}\n",
            title, model, type, tail, lat, lon, altitudeFeet));
    }

    /// <summary>
    /// Replaces settings.json and loads it, as the main window does at start.
    /// </summary>
    protected static void LoadSettings(string json = "{}")
    {
        AppDataService.EnsureAppDataDir();
        File.WriteAllText(AppDataService.SettingsFilePath, json);
        SettingsService.Load();
    }

    /// <summary>
    /// One STA thread runs all form code, because Mono marshals every await in a form back to the
    /// thread that first used WinForms' synchronization context.
    /// </summary>
    private static readonly BlockingCollection<Action> UiWork = StartUiThread();

    private static BlockingCollection<Action> StartUiThread()
    {
        var work = new BlockingCollection<Action>();
        var thread = new Thread(() =>
        {
            foreach (var item in work.GetConsumingEnumerable())
                item();
        }) { IsBackground = true };
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        return work;
    }

    protected static Task StartOnUiThread(Action body)
    {
        var done = new TaskCompletionSource<bool>();
        UiWork.Add(() =>
        {
            try { body(); done.SetResult(true); }
            catch (Exception ex) { done.SetException(ex); }
        });
        return done.Task;
    }

    protected static void RunOnUiThread(Action body)
    {
        var task = StartOnUiThread(body);
        if (!task.Wait(TimeSpan.FromSeconds(90)))
            throw new TimeoutException("The UI thread did not finish: a modal box may be open.");
    }

    /// <summary>
    /// Shows the main window, waits until its three zone feeds have loaded, runs the body and closes it.
    /// </summary>
    protected static void WithMainWindow(Action<Form1> body)
    {
        RunOnUiThread(() =>
        {
            var form = new Form1();
            form.Show();
            try
            {
                PumpUntil(() => Text(form, "lblSigZones").Contains(": "), "the zone feeds");
                body(form);
            }
            finally
            {
                form.Close();
            }
        });
    }

    protected static string Text(Control form, string name) => form.Controls[name].Text;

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
