using ScadaSetup.Code.Install;

namespace ScadaSetup.Code
{
    /// <summary>
    /// Represents an application that can be installed.
    /// <para>Представляет приложение, которое может быть установлено.</para>
    /// </summary>
    public class AppItem
    {
        private readonly string name;
        private readonly string nameRu;

        /// <summary>
        /// Initializes a new instance of the <see cref="AppItem"/> class.
        /// </summary>
        public AppItem(string mainDirectory, string name, string nameRu, string serviceName)
        {
            MainDirectory = mainDirectory;
            this.name = name;
            this.nameRu = nameRu;
            ServiceName = serviceName;
        }

        /// <summary>
        /// Gets the application folder relative to the installation directory.
        /// </summary>
        public string MainDirectory { get; }

        /// <summary>
        /// Gets the application name in the UI language.
        /// </summary>
        public string LocalName => InstallerBase.UseRussian ? nameRu : name;

        /// <summary>
        /// Gets the Windows service name, empty if the application has no service.
        /// </summary>
        public string ServiceName { get; }

        /// <summary>
        /// Gets the file name of the application archive.
        /// </summary>
        public string ArchiveFileName => MainDirectory + ".zip";
    }
}
