/*
 * Appends timestamped lines to log files under the user's application-data folder and keeps the
 * last 100 lines of the main log in memory for GetRecentLogs. One lock serialises all file writes
 * and queue access. Write failures are swallowed, so the two logging methods never throw to
 * callers.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace WinFormsTurbulence_test
{
    public static class LoggingService
    {
        private static readonly string LogDirectory;
        static LoggingService()
        {
            LogDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MSFSTurbulenceInjector", "Logs");
            DefaultLogFilePath = Path.Combine(LogDirectory, "debug_log.txt");
            try
            {
                // A failure here is ignored; later writes then fail inside their own catch.
                Directory.CreateDirectory(LogDirectory);
            }
            catch (Exception)
            {
            }
        }

        private static readonly string DefaultLogFilePath;

        private static readonly object _lock = new object();
        private static readonly Queue<string> _logQueue = new Queue<string>();
        private const int MaxQueuedLines = 100;

        public static void DebugAddLog(string message)
        {
            try
            {
                var timestamp = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss") + "Z";
                var line = $"[{timestamp}] {message}";

                lock (_lock)
                {
                    File.AppendAllText(DefaultLogFilePath, line + Environment.NewLine);

                    _logQueue.Enqueue(line);
                    // Keeps at most 100 lines, so the 101st enqueue drops the oldest.
                    if (_logQueue.Count > MaxQueuedLines)
                        _logQueue.Dequeue();
                }
            }
            catch (Exception)
            {
            }
        }

        public static void DebugAddLocalLog(string message, string prefix = "log")
        {
            try
            {
                // Each prefix gets its own file: for example, "net" writes net_log.txt. These
                // lines never enter the in-memory queue.
                var fileName = $"{prefix}_log.txt";
                var path = Path.Combine(LogDirectory, fileName);

                var timestamp = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss") + "Z";
                var line = $"{timestamp} - {message}";

                lock (_lock)
                {
                    File.AppendAllLines(path, new[] { line });
                }
            }
            catch (Exception)
            {
            }
        }

        public static IEnumerable<string> GetRecentLogs()
        {
            lock (_lock)
            {
                // Returns a copy, oldest first, so callers can enumerate it while logging
                // continues.
                return new List<string>(_logQueue);
            }
        }


    }
}
