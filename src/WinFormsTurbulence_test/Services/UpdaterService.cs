/*
 * Compares the version in a remote text file with the running assembly's version and, if the user
 * agrees, downloads an installer, starts it and exits the application. CheckForUpdateAsync drives
 * the flow: it fetches the latest version, asks the user and hands off to DownloadAndInstallAsync.
 * Both of those turn every failure into an error dialog instead of throwing.
 */
using System.Diagnostics;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.IO;
using System; // for Environment, Version, Exception

namespace WinFormsTurbulence_test.Services
{
    public static class UpdaterService
    {
        /// <summary>
        /// Read once when the type is first used, so changing the variable later has no effect
        /// until restart.
        /// </summary>
        private static readonly string updatesBaseUrl = Environment.GetEnvironmentVariable("TURBULENCE_UPDATES_URL") ?? "https://updates.example/files";
        private static readonly string versionUrl = $"{updatesBaseUrl}/version.txt";
        private static readonly string installerUrl = $"{updatesBaseUrl}/MSFSTurbALPHA.exe";
        /// <summary>
        /// Fixed local target, overwritten by each download.
        /// </summary>
        private static readonly string localInstallerPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "NORTENEXAcars",
            "NORTENEXAcarsSetup.exe"
        );

        /// <summary>
        /// If there's a newer version, ask the user whether to download.
        /// </summary>


        public static async Task CheckForUpdateInteractiveAsync()
        {
            await CheckForUpdateAsync(showNoUpdateMessage: true);
        }

        /// <summary>
        /// When showNoUpdateMessage is false, only a newer version or a failure produces a dialog.
        /// </summary>
        public static async Task CheckForUpdateAsync(bool showNoUpdateMessage)
        {
            try
            {
                var latestVersion = await GetLatestVersionAsync();
                var currentVersion = Assembly.GetExecutingAssembly().GetName().Version;

                if (latestVersion > currentVersion)
                {
                    var result = MessageBox.Show(
                        $"A new version ({latestVersion}) is available.\n\nDo you want to download and install it now?",
                        "Update Available",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Information
                    );

                    if (result == DialogResult.Yes)
                        await DownloadAndInstallAsync();
                }
                else if (showNoUpdateMessage)
                {
                    MessageBox.Show("You are running the latest version.", "No Update Available", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Update check failed:\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public static async Task<Version> GetLatestVersionAsync()
        {
            using var client = new HttpClient();
            // Trimming drops a trailing newline. Text that is not a two-to-four-part version
            // throws, and CheckForUpdateAsync reports that as an update failure.
            string versionText = (await client.GetStringAsync(versionUrl)).Trim();
            return new Version(versionText);
        }

        public static async Task DownloadAndInstallAsync()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(localInstallerPath)!);

                using var client = new HttpClient();
                var bytes = await client.GetByteArrayAsync(installerUrl);
                // The using block closes the file before the installer is started, so the new
                // process can open it.
                using (var stream = new FileStream(localInstallerPath, FileMode.Create, FileAccess.Write))
                    await stream.WriteAsync(bytes, 0, bytes.Length);

                Process.Start(new ProcessStartInfo
                {
                    FileName = localInstallerPath,
                    UseShellExecute = true
                });

                // Reached only after the installer process has started; any earlier failure skips
                // this and shows the error instead.
                Application.Exit();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Download failed:\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
