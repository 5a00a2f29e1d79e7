/*
 * Writes timestamped log lines to one shared file through static state: a writer, a level filter
 * and a delegate that is set only after InitLogFile succeeds. InitLogFile must run first; until
 * then, or if it fails, every Log call does nothing. Each public Log overload funnels into
 * Log(LogLevel, string), which forwards to LogToFile. LogToFile filters by level and writes under
 * a lock. Close shares that lock with LogToFile, and after Close later writes are dropped.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace Zalvodor.Core
{
    public class LogHelper
    {
        private const string LOG_TEMPLATE = "{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}";
        private static readonly Object LogSyncObject = new Object();
        private static StreamWriter _logWriter;
        private static Action<LogLevel, string> _logger;

        public static LogLevel LogLevel { get; set; }

        /// <summary>
        /// The file is truncated when it already exists and its creation time is before midnight
        /// today. Otherwise new lines are appended. For example, a log created yesterday at 23:00
        /// is cleared on the first start today, and its creation time is set to today, so later
        /// starts today append to it. Any exception is swallowed and leaves _logger unset.
        /// </summary>
        public static void InitLogFile(string logFilePath, LogLevel logLevel, string eventLogSource, int eventId)
        {
            try
            {
                LogLevel = logLevel;
                var logAppend = true;
                if (File.Exists(logFilePath) && File.GetCreationTime(logFilePath) < DateTime.Today)
                {
                    File.SetCreationTime(logFilePath, DateTime.Today);
                    logAppend = false;
                }

                _logWriter = new StreamWriter(logFilePath, logAppend);
                _logger = LogToFile;
            }
            catch (Exception)
            {
            }
        }

        public static void Log(string msg)
        {
            // Messages without a level are logged as Debug, so they only appear when the
            // configured level lets Debug through.
            Log(Core.LogLevel.Debug, msg);
        }

        public static void Log(Exception ex, string msg)
        {
            if (ex == null) return;
            var stackTrace = GetExceptionStackTrace(ex);
            // A null message logs only the exception text. Otherwise the message comes first,
            // separated by a space.
            msg = msg == null ? stackTrace : msg + " " + stackTrace;
            Log(Core.LogLevel.Error, msg);
        }

        public static void Log(LogLevel msgLevel, string msg)
        {
            // Returning here makes logging before initialisation, or with a null message, a silent
            // no-op.
            if (_logger == null || msg == null) return;
            _logger(msgLevel, msg);
        }

        private static void LogToFile(LogLevel msgLevel, string msg)
        {
            // Relies on the LogLevel enum's numeric order. A message is written only if its level
            // value is at or below the configured one.
            if (msgLevel > LogLevel || _logWriter == null) return;

            lock (LogSyncObject)
            {
                try
                {
                    // Each line is the local time with milliseconds, then the first letter of the
                    // level name, then the message. An Error message gives a line such as
                    // "2024-01-01 09:30:00.123 E text". The flush after every line pushes each
                    // entry to the file at once.
                    _logWriter.WriteLine(string.Format(LOG_TEMPLATE, DateTime.Now, msgLevel.ToString()[0], msg));
                    _logWriter.Flush();
                }
                catch
                {
                }
            }
        }

        private static void LogToDebugOutput(LogLevel logLevel, string msg)
        {
        }

        /// <summary>
        /// Walks the InnerException chain from outermost to innermost. Each level adds its text
        /// followed by its Data entries. The StringBuilder capacity is only a starting size.
        /// </summary>
        public static string GetExceptionStackTrace(Exception ex)
        {
            var stack = new StringBuilder(4096);
            stack.AppendLine(ex.ToString());
            AddExceptionData(stack, ex);
            while ((ex = ex.InnerException) != null)
            {
                stack.AppendLine(ex.ToString());
                AddExceptionData(stack, ex);
            }
            return stack.ToString();
        }

        private static void AddExceptionData(StringBuilder buff, Exception ex)
        {
            try
            {
                var i = 0;
                foreach (var k in ex.Data.Keys)
                {
                    // The heading is written only before the first key, so an exception with an
                    // empty Data collection adds nothing.
                    if (i == 0) buff.AppendLine("Exception Data:");
                    buff.Append("   ").Append(k.ToString()).Append(": ");
                    var v = ex.Data[k];
                    // A null value is written as "[NULL]". Any exception while reading Data is
                    // swallowed, which can leave a partial list.
                    buff.Append(v != null ? v.ToString() : "[NULL]");
                    buff.AppendLine();
                    ++i;
                }
            }
            catch
            {
            }
        }

        public static void LogSystemInfo()
        {
            var servicePack = !string.IsNullOrEmpty(Environment.OSVersion.ServicePack) ? Environment.OSVersion.ServicePack : string.Empty;
            // The header and details use the Always level. The closing dashed line goes through
            // Log(string) at Debug, so it is written only when Debug is enabled.
            Log(Core.LogLevel.Always, new string('=', 80));
            Log(Core.LogLevel.Always, "System Information:");
            Log(Core.LogLevel.Always, "   UI Version:   " + Assembly.GetEntryAssembly().GetName().Version);
            Log(Core.LogLevel.Always, "   OS Version:   " + Environment.OSVersion + servicePack);
            Log(Core.LogLevel.Always, "   .Net Version: " + Environment.Version);
            Log(Core.LogLevel.Always, "   Machine Name: " + Environment.MachineName);
            Log(new string('-', 80));
        }

        public static void Close()
        {
            lock (LogSyncObject)
            {
                try
                {
                    if (_logWriter != null)
                    {
                        // Clearing the field makes later LogToFile calls return early. The _logger
                        // delegate stays set.
                        _logWriter.Close();
                        _logWriter = null;
                    }
                }
                catch
                {
                }
            }
        }
    }
}
