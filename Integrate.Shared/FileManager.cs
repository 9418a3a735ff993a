using System.IO;

namespace Integrate.SharedFunctions
{
    public interface IFileManager
    {
        bool DoesFileExist(string path);
        string ReadFile(string path);
        void WriteFile(string path, string contents);
    }

    /// <summary>
    /// Plain file access for the settings files.
    /// </summary>
    public class FileManager : IFileManager
    {
        private readonly Log _log;

        public FileManager(Log log)
        {
            _log = log;
        }

        public bool DoesFileExist(string path)
        {
            return File.Exists(path);
        }

        public string ReadFile(string path)
        {
            _log.DebugLogMessage(nameof(FileManager) + " : " + nameof(ReadFile), $"Reading {path}");
            return File.ReadAllText(path);
        }

        /// <summary>
        /// Creates the folder first when the path has one.
        /// </summary>
        public void WriteFile(string path, string contents)
        {
            var folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            File.WriteAllText(path, contents);
            _log.DebugLogMessage(nameof(FileManager) + " : " + nameof(WriteFile), $"Wrote {path}");
        }
    }
}
