// Stand-in for the maker's common library (outside code), written from its callers.
using System;
using System.IO;
using System.Text;

namespace SysaniaCommon
{
    /// <summary>Static log used across the program; writes through FileLogger into ApplicationFilePath.logFilePath.</summary>
    public static class Logger
    {
        /// <summary>Debug lines are written only while this is true (set from AppConfig.DebugModel).</summary>
        public static bool DebugMode { get; set; }

        public static void Debug(string message) { if (DebugMode) Log.FileLogger.Instance.Write("DEBUG", message); }
        public static void Debug(object message) { if (DebugMode) Log.FileLogger.Instance.Write("DEBUG", message?.ToString()); }
        public static void Info(string message) => Log.FileLogger.Instance.Write("INFO", message);
        public static void Error(string message) => Log.FileLogger.Instance.Write("ERROR", message);
        public static void Exception(Exception ex) => Log.FileLogger.Instance.Write("EXCEPTION", ex?.ToString());
        public static void Exception(string message, Exception ex) => Log.FileLogger.Instance.Write("EXCEPTION", message + Environment.NewLine + ex);
    }
}

namespace SysaniaCommon.Log
{
    /// <summary>
    /// Daily log files (yyyy-MM-dd.log) in the log folder; with setMutilFile each level gets its own
    /// file (yyyy-MM-dd_LEVEL.log). Thread-safe; never throws; a write after close() reopens the file.
    /// </summary>
    public class FileLogger
    {
        public static bool setMutilFile { get; set; } = true;
        public static FileLogger Instance { get; } = new FileLogger();

        private readonly object sync = new object();
        private StreamWriter writer;
        private string writerPath;

        private FileLogger() { }

        internal void Write(string level, string text)
        {
            try
            {
                DateTime now = DateTime.Now;
                string path = Path.Combine(ApplicationFilePath.logFilePath,
                    now.ToString("yyyy-MM-dd") + (setMutilFile ? "_" + level : "") + ".log");
                lock (sync)
                {
                    if (path != writerPath)
                    {
                        writer?.Dispose();
                        writer = null;
                        writer = new StreamWriter(path, true, Encoding.UTF8) { AutoFlush = true };
                        writerPath = path;
                    }
                    writer.WriteLine("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] [{2}] {3}", now, level,
                        System.Threading.Thread.CurrentThread.ManagedThreadId, text);
                }
            }
            catch
            {
                // Logging must never break the caller (it is called from catch blocks).
            }
        }

        /// <summary>Flushes and closes the open file.</summary>
        public void close()
        {
            lock (sync)
            {
                try { writer?.Dispose(); } catch { }
                writer = null;
                writerPath = null;
            }
        }
    }
}
