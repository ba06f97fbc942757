/*
 * Starts the WinForms app as a single instance: a named mutex turns away a second launch, and
 * crash handlers are installed. The main form opens only after the licence is confirmed by the
 * server or through the prompt.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace WinFormsTurbulence_test
{
    internal static class Program
    {

        private static Mutex mutex;

        [STAThread]
        static void Main()
        {

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            bool createdNew;
            // Initial ownership is requested; if another process already created the mutex,
            // createdNew is false.
            mutex = new Mutex(true, "MSFSTurbInjectorSingletonMutex", out createdNew);

            if (!createdNew)
            {
                MessageBox.Show("MSFS Turbulence Injector is already running.",
                                "Already Running",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
                return; // Exit app
            }

            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            Application.ThreadException += OnThreadException;
            // CatchException routes UI-thread exceptions to ThreadException rather than the
            // unhandled-exception path.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);

            if (!IsLicenseConfirmed())
                return;
            Application.Run(new Form1());
            // Keeps the mutex referenced until the main window has closed, so the single-instance
            // lock lasts for the whole run.
            GC.KeepAlive(mutex);
        }

        /// <summary>
        /// Only the licence server's confirmation of the stored licence, or an activation in the
        /// prompt, lets the main window open.
        /// </summary>
        private static bool IsLicenseConfirmed()
        {
            var stored = LicenseService.LoadStoredLicense();
            if (stored != null)
            {
                var (key, userId) = stored.Value;
                try
                {
                    // Re-activates the stored key at each start. Running it on the thread pool and
                    // blocking means its awaits never need this thread to resume.
                    if (Task.Run(() => LicenseService.ActivateAsync(key, userId)).GetAwaiter().GetResult())
                        return true;
                }
                catch (Exception)
                {
                    // The server could not be reached: the prompt decides.
                }
            }

            using var prompt = new LicensePromptForm();
            // Cancelling the prompt, or ending it deactivated, stops startup.
            return prompt.ShowDialog() == DialogResult.OK && !prompt.IsDeactivated;
        }

        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var ex = e.ExceptionObject as Exception;
            CrashReporter.PromptAndSendCrashReport(ex, "UnhandledException", false);
            // FailFast ends the process at once after the report prompt, without running finally
            // blocks.
            Environment.FailFast("Crash after user prompt", ex);
        }

        private static void OnThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            CrashReporter.PromptAndSendCrashReport(e.Exception, "ThreadException", false);
            Environment.FailFast("Crash after user prompt (UI thread)", e.Exception);
        }
    }
}
