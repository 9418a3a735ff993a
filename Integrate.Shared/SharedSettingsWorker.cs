using Integrate.SharedSchemas;
using Newtonsoft.Json;
using System;

namespace Integrate.SharedFunctions
{
    public interface ISharedSettingsWorker
    {
        void GenerateManagerUiSettings(string path, string process, bool debug);
        ApplicationManagerSettings GetManagerUiSettings(string path);
        T GetServiceSettings<T>(string path) where T : class;
        void SetServiceSettings<T>(string path, T settings);
    }

    /// <summary>
    /// Reads and writes settings files as indented JSON.
    /// </summary>
    public class SharedSettingsWorker : ISharedSettingsWorker
    {
        private readonly Log _log;
        private readonly IFileManager _fileManager;

        public SharedSettingsWorker(Log log, IFileManager fileManager)
        {
            _log = log;
            _fileManager = fileManager;
        }

        public void GenerateManagerUiSettings(string path, string process, bool debug)
        {
            SetServiceSettings(path, new ApplicationManagerSettings() { Process = process, Debug = debug });
        }

        public ApplicationManagerSettings GetManagerUiSettings(string path)
        {
            return GetServiceSettings<ApplicationManagerSettings>(path);
        }

        /// <summary>
        /// Null when the file is missing or cannot be read.
        /// </summary>
        public T GetServiceSettings<T>(string path) where T : class
        {
            if (!_fileManager.DoesFileExist(path))
            {
                _log.LogError(nameof(SharedSettingsWorker) + " : " + nameof(GetServiceSettings), $"Settings file {path} does not exist");
                return null;
            }
            try
            {
                return JsonConvert.DeserializeObject<T>(_fileManager.ReadFile(path));
            }
            catch (Exception ex)
            {
                _log.LogError(nameof(SharedSettingsWorker) + " : " + nameof(GetServiceSettings), $"Could not read settings file {path}. Exception: {ex}");
                return null;
            }
        }

        public void SetServiceSettings<T>(string path, T settings)
        {
            _fileManager.WriteFile(path, JsonConvert.SerializeObject(settings, Formatting.Indented));
            _log.LogMessage(nameof(SharedSettingsWorker) + " : " + nameof(SetServiceSettings), $"Settings written to {path}");
        }
    }
}
