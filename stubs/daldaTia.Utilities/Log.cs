// Stand-in for the maker's utilities library (daldaTia.Utilities): the static logger, writing a plain log file.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

namespace daldaTia.Utilities
{
    public enum LogType
    {
        General,
        UX,
        pelveVioFiling
    }

    public enum TraceLevel
    {
        Off,
        Error,
        Warning,
        Info,
        Verbose
    }

    public static class Log
    {
        public const string LogFolderVariable = "DALDATIA_LOG_DIR";

        private static readonly object s_lock = new object();

        public static bool IsDebugEnabled { get; set; } = true;

        public static LogType UX => LogType.UX;

        public static string LogFolder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable(LogFolderVariable);
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Path.Combine(Path.GetTempPath(), "daldaTia", "Logs");
                }
                return folder;
            }
        }

        public static string LogFilePath => Path.Combine(LogFolder, "EMM.log");

        public static void Debug(string message, object category = null)
        {
            if (IsDebugEnabled)
            {
                Write("DEBUG", category, message, null);
            }
        }

        public static void Info(string message, object category = null)
        {
            Write("INFO", category, message, null);
        }

        public static void Warn(string message)
        {
            Write("WARN", null, message, null);
        }

        public static void Warn(string message, Exception ex)
        {
            Write("WARN", null, message, ex);
        }

        public static void Error(string message)
        {
            Write("ERROR", null, message, null);
        }

        public static void Error(string message, Exception ex)
        {
            Write("ERROR", null, message, ex);
        }

        public static void PublishException(ExceptionType type, Exception ex, string message = null)
        {
            Write("EXCEPTION", type, message, ex);
        }

        public static void TraceEnter(object info = null, [CallerMemberName] string member = "", [CallerFilePath] string file = "")
        {
            Trace("ENTER", member, file, info);
        }

        public static void TraceEnter(string name, object info, [CallerMemberName] string member = "", [CallerFilePath] string file = "")
        {
            Trace("ENTER", member, file, name + " " + info);
        }

        public static void TraceExit(object info = null, [CallerMemberName] string member = "", [CallerFilePath] string file = "")
        {
            Trace("EXIT", member, file, info);
        }

        public static void TraceExit(string name, object info, [CallerMemberName] string member = "", [CallerFilePath] string file = "")
        {
            Trace("EXIT", member, file, name + " " + info);
        }

        private static void Trace(string what, string member, string file, object info)
        {
            if (!IsDebugEnabled)
            {
                return;
            }
            string caller = Path.GetFileNameWithoutExtension(file.Replace('\\', '/')) + "." + member;
            string text = info == null || info is int || info is TraceLevel || info is LogType ? caller : caller + ": " + info;
            Write("TRACE", null, what + " " + text, null);
        }

        internal static void Write(string level, object category, string message, Exception ex)
        {
            var line = new StringBuilder();
            line.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
            line.Append(" [").Append(Thread.CurrentThread.ManagedThreadId).Append("] ");
            line.Append(level);
            if (category != null)
            {
                line.Append(" (").Append(category).Append(')');
            }
            line.Append(' ').Append(message);
            if (ex != null)
            {
                line.Append(Environment.NewLine).Append(ex);
            }
            try
            {
                lock (s_lock)
                {
                    string path = LogFilePath;
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.AppendAllText(path, line.ToString() + Environment.NewLine);
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
