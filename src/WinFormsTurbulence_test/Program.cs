using System;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using System.Threading;
using System.Windows.Forms;

namespace WinFormsTurbulence_test
{
    internal static class Program
    {

        private static Mutex mutex;

        [STAThread]
        static void Main()
        {

            Application.SetHighDpiMode(HighDpiMode.PerMonitorV2); // place before Initialize
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            bool createdNew;
            // Taking initial ownership of the named mutex makes any second instance see createdNew
            // as false and exit.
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
            // Routes UI-thread exceptions to OnThreadException; this must be set before the first
            // window is created.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);

            ApplicationConfiguration.Initialize();
            Application.Run(new Form1());
            // Keeps the mutex referenced until the main form closes, so the single-instance lock
            // lasts as long as the app.
            GC.KeepAlive(mutex);
        }
        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject need not be an Exception, so ex can be null here.
            var ex = e.ExceptionObject as Exception;
            CrashReporter.PromptAndSendCrashReport(ex, "UnhandledException", false);
            // FailFast ends the process at once, without running finally blocks, once the prompt
            // returns.
            Environment.FailFast("Crash after user prompt", ex);
        }

        private static void OnThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            CrashReporter.PromptAndSendCrashReport(e.Exception, "ThreadException", false);
            Environment.FailFast("Crash after user prompt (UI thread)", e.Exception);
        }
    }
}
