using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using ScadaSetup.Code;
using Xunit;

namespace ScadaSetup.Tests
{
    /// <summary>
    /// Runs the update from the program's start on a temporary installation and stubs/net.
    /// </summary>
    public class UpdaterTests : IDisposable
    {
        private static readonly string ExeDir = AppDomain.CurrentDomain.BaseDirectory;
        private readonly string tempDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string installDir;
        private readonly string servicesDir;

        public UpdaterTests()
        {
            installDir = Path.Combine(tempDir, "install");
            servicesDir = Path.Combine(tempDir, "services");
            Directory.CreateDirectory(servicesDir);
            Environment.SetEnvironmentVariable("NET_SERVICES_DIR", servicesDir);
            Environment.SetEnvironmentVariable("PATH", Path.GetFullPath(Path.Combine(ExeDir, "../../../../stubs")) +
                Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            string archiveDir = Path.Combine(ExeDir, "Archives");
            if (Directory.Exists(archiveDir))
                Directory.Delete(archiveDir, true);
            Directory.CreateDirectory(archiveDir);
        }

        public void Dispose() => Directory.Delete(tempDir, true);

        /// <summary>
        /// Installs an application with old bin, config and storage files and its services running.
        /// </summary>
        private void Install(string app, params string[] services)
        {
            foreach (string file in new[] { "bin/a.dll", "config/c.xml", "storage/s.dat" })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(installDir, app, file)));
                File.WriteAllText(Path.Combine(installDir, app, file), "old");
            }

            foreach (string service in services)
                File.WriteAllText(Path.Combine(servicesDir, service), "running\n");
        }

        /// <summary>
        /// Makes the archive of an application: entries ending with '/' are folders, the others
        /// hold "new".
        /// </summary>
        private static void Archive(string app, params string[] entries)
        {
            using ZipArchive zip = ZipFile.Open(Path.Combine(ExeDir, "Archives", app + ".zip"), ZipArchiveMode.Create);

            foreach (string entry in entries)
            {
                using var writer = new StreamWriter(zip.CreateEntry(entry).Open());
                if (!entry.EndsWith("/"))
                    writer.Write("new");
            }
        }

        private string Read(string path) => File.ReadAllText(Path.Combine(installDir, path));

        private string State(string service) => File.ReadAllText(Path.Combine(servicesDir, service)).Trim();

        /// <summary>
        /// Runs the program and returns its exit code and what it printed.
        /// </summary>
        private (int ExitCode, string Output) Run(params string[] args)
        {
            TextWriter stdout = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);

            try
            {
                return (Program.Main(args), output.ToString());
            }
            finally
            {
                Console.SetOut(stdout);
            }
        }

        [Fact]
        public void Update_ReplacesProgramFilesAndKeepsConfigAndStorage()
        {
            Install("ScadaServer", "ScadaServerService");
            Archive("ScadaServer", "ScadaServer/", "ScadaServer/bin/", "ScadaServer/bin/a.dll", "ScadaServer/bin/lib/",
                "ScadaServer/bin/lib/b.dll", "ScadaServer/config/c.xml", "ScadaServer/storage/s.dat", "Other/x.txt");

            (int exitCode, string output) = Run(installDir, "server");

            Assert.Equal(0, exitCode);
            Assert.Contains("Stop ScadaServerService service", output);
            Assert.Contains("Update has completed successfully", output);
            Assert.Equal("new", Read("ScadaServer/bin/a.dll"));
            Assert.Equal("new", Read("ScadaServer/bin/lib/b.dll"));
            Assert.Equal("old", Read("ScadaServer/config/c.xml"));
            Assert.Equal("old", Read("ScadaServer/storage/s.dat"));
            Assert.False(Directory.Exists(Path.Combine(installDir, "Other")));
            string backupDir = Assert.Single(Directory.GetDirectories(Path.Combine(installDir, "Backup"), "Update_*"));
            Assert.Equal("old", File.ReadAllText(Path.Combine(backupDir, "ScadaServer/bin/a.dll")));
            Assert.Equal("running", State("ScadaServerService"));
            Assert.Equal("SCADA", Read("ScadaServer/ProductName.txt"));
        }

        [Fact]
        public void BadArguments_ChangeNothing()
        {
            Install("ScadaServer", "ScadaServerService");
            Archive("ScadaServer", "ScadaServer/bin/a.dll");

            foreach (string[] args in new[] { new[] { installDir }, new[] { installDir + "/none", "Server" },
                new[] { installDir, "Server", "Foo" } })
            {
                (int exitCode, string output) = Run(args);
                Assert.NotEqual(0, exitCode);
                Assert.DoesNotContain("Stop", output);
            }

            Assert.Equal("old", Read("ScadaServer/bin/a.dll"));
            Assert.Equal("running", State("ScadaServerService"));
            Assert.False(Directory.Exists(Path.Combine(installDir, "Backup")));
        }

        [Fact]
        public void MissingAppFolder_StopsBeforeUnpacking()
        {
            Install("ScadaServer");
            Archive("ScadaServer", "ScadaServer/bin/a.dll");

            (int exitCode, string output) = Run(installDir, "Server", "Comm");

            Assert.Equal(1, exitCode);
            Assert.Contains("ScadaComm not found", output);
            Assert.Contains("Update has completed with errors", output);
            Assert.Equal("old", Read("ScadaServer/bin/a.dll"));
        }

        [Fact]
        public void MissingArchive_FailsThatAppOnly()
        {
            Install("ScadaServer", "ScadaServerService");
            Install("ScadaWeb", "ScadaWebService", "w3svc");
            Archive("ScadaServer", "ScadaServer/bin/a.dll");

            (int exitCode, string output) = Run(installDir, "Server", "Web");

            Assert.Equal(1, exitCode);
            Assert.Contains("Update of Webstation application has completed with an error", output);
            Assert.Equal("new", Read("ScadaServer/bin/a.dll"));
            Assert.Equal("running", State("ScadaServerService"));
            Assert.Equal("stopped", State("ScadaWebService"));
            Assert.Equal("running", State("w3svc"));
            int w3svc = output.IndexOf("Stop w3svc");
            int web = output.IndexOf("Stop ScadaWebService");
            Assert.True(w3svc >= 0 && w3svc < web && web < output.IndexOf("Stop ScadaServerService"));
        }

        [Fact]
        public void UnknownService_IsWarnedAndUpdateSucceeds()
        {
            Install("ScadaAgent");
            Archive("ScadaAgent", "ScadaAgent/bin/a.dll");

            (int exitCode, string output) = Run(installDir, "agent");

            Assert.Equal(0, exitCode);
            Assert.Contains("ScadaAgentService service is not installed", output);
            Assert.Equal("new", Read("ScadaAgent/bin/a.dll"));
        }

        [Fact]
        public void DevTools_UpdatesBothToolsWithoutServices()
        {
            Install("ScadaAdmin");
            Install("ScadaSchemeEditor");
            Archive("ScadaAdmin", "ScadaAdmin/bin/a.dll");
            Archive("ScadaSchemeEditor", "ScadaSchemeEditor/bin/a.dll");

            (int exitCode, string output) = Run(installDir, "DEVTOOLS");

            Assert.Equal(0, exitCode);
            Assert.DoesNotContain("service", output);
            Assert.Equal("new", Read("ScadaAdmin/bin/a.dll"));
            Assert.Equal("new", Read("ScadaSchemeEditor/bin/a.dll"));
        }

        [Fact]
        public void RussianCulture_WritesRussianMessages()
        {
            Install("ScadaServer", "ScadaServerService");
            Archive("ScadaServer", "ScadaServer/bin/a.dll");
            CultureInfo culture = CultureInfo.CurrentUICulture;
            CultureInfo.CurrentUICulture = new CultureInfo("ru-RU");

            try
            {
                Assert.Contains("Обновление приложения Сервер завершено успешно", Run(installDir, "Server").Output);
            }
            finally
            {
                CultureInfo.CurrentUICulture = culture;
            }
        }
    }
}
