using System;
using System.IO;

namespace WinFormsTurbulence_test
{
    /// <summary>
    /// The program's data folder, the one that also holds LoggingService's Logs folder.
    /// </summary>
    public static class AppDataService
    {
        private static readonly string AppDataDir = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MSFSTurbulenceInjector");

        public static readonly string SettingsFilePath = Path.Combine(AppDataDir, "settings.json");
        public static readonly string LicenseFilePath = Path.Combine(AppDataDir, "license.json");

        public static void EnsureAppDataDir()
        {
            Directory.CreateDirectory(AppDataDir);
        }
    }
}
