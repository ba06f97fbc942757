using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace WinFormsTurbulence_test
{
    public static class CrashReporter
    {
        private static readonly string CrashReportUrl =
            Environment.GetEnvironmentVariable("TURBULENCE_CRASH_URL") ?? "https://api.licensing.example/api/crash";

        /// <summary>
        /// Writes the report to the crash log and, after asking unless silent, sends it. The send
        /// is waited for, because the process ends right after this returns.
        /// </summary>
        public static void PromptAndSendCrashReport(Exception? ex, string source, bool silent)
        {
            var report = new StringBuilder();
            report.AppendLine($"Source: {source}");
            report.AppendLine(ex?.ToString() ?? "No exception object.");
            report.AppendLine("Recent log:");
            foreach (var line in LoggingService.GetRecentLogs())
                report.AppendLine(line);
            var text = report.ToString();

            LoggingService.DebugAddLocalLog(text, "crash");

            if (!silent && MessageBox.Show("The program has crashed. Send the crash report?", "Crash",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Error) != DialogResult.Yes)
                return;

            try
            {
                using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
                using var content = new StringContent(text, Encoding.UTF8, "text/plain");
                Task.Run(() => client.PostAsync(CrashReportUrl, content)).GetAwaiter().GetResult().Dispose();
            }
            catch
            {
                // A report that cannot be sent is dropped.
            }
        }
    }
}
