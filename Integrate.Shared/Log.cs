using System;
using System.IO;

namespace Integrate.SharedFunctions
{
    /// <summary>
    /// Appends one line per call to the process's log file; a failed write is dropped.
    /// </summary>
    public class Log
    {
        private const string LogFolder = @"C:\Mivabex\Integrate\Logs";
        private readonly object _lock = new object();
        private readonly string _path;
        private readonly string _version;
        private bool _debug;

        public Log(string process, string version)
        {
            _path = Path.Combine(LogFolder, process + ".log");
            _version = version;
        }

        /// <summary>
        /// Turns the writing of debug messages on or off.
        /// </summary>
        public void SetDebug(bool debug)
        {
            _debug = debug;
        }

        public void LogMessage(string source, string message)
        {
            Write("INFO", source, message);
        }

        public void LogError(string source, string message)
        {
            Write("ERROR", source, message);
        }

        /// <summary>
        /// Written only while debug is on.
        /// </summary>
        public void DebugLogMessage(string source, string message)
        {
            if (_debug)
            {
                Write("DEBUG", source, message);
            }
        }

        private void Write(string level, string source, string message)
        {
            var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] [{_version}] {source} : {message}{Environment.NewLine}";
            lock (_lock)
            {
                try
                {
                    var folder = Path.GetDirectoryName(_path);
                    if (!string.IsNullOrEmpty(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }
                    File.AppendAllText(_path, line);
                }
                catch (Exception)
                {
                    // Logging must never break the caller.
                }
            }
        }
    }
}
