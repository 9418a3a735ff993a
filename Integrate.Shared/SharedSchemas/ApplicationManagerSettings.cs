namespace Integrate.SharedSchemas
{
    /// <summary>
    /// The Application Manager's own settings file.
    /// </summary>
    public class ApplicationManagerSettings
    {
        public string Process { get; set; }
        public bool Debug { get; set; }
    }
}
