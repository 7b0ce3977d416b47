/*
 * Updates the selected applications in place. Run validates the options and then stops services,
 * copies each selected app's main directory into a timestamped backup folder, and extracts each
 * app's archive over the install directory while leaving its config and storage folders untouched.
 * It then restarts the services collected in updatedServices and rewrites the product name.
 * updatedServices is the state shared across these steps: the stop step adds the IIS service, and
 * each successful app update adds that app's service. A failed app only sets the error flag, but
 * an exception in any other step skips every step after it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using ScadaSetup.Code.Options;

namespace ScadaSetup.Code.Install
{
    /// <summary>
    /// Performs updating of the application.
    /// <para>Выполняет обновление приложения.</para>
    /// </summary>
    internal class Updater : InstallerBase
    {
        /// <summary>
        /// The name of the Windows IIS service.
        /// </summary>
        private const string IisServiceName = "w3svc";

        /// <summary>
        /// Stores the names of services to be started.
        /// </summary>
        private readonly List<string> updatedServices;


        /// <summary>
        /// Initializes a new instance of the <see cref="Updater"/> class.
        /// </summary>
        public Updater(string exeDir, SetupOptions setupOptions, IInstallLog installLog)
            : base(exeDir, setupOptions, installLog)
        {
            // Nothing ever clears this list, so calling Run a second time on the same instance
            // would also restart the services recorded by the first run.
            updatedServices = [];
        }


        /// <summary>
        /// Stops the installed services.
        /// </summary>
        private void StopSelectedServices()
        {
            List<string> serviceNames = [.. AppItems.GetSelectedServices(Options.AppSelection)];

            // IIS is added whenever Web is selected, so it is restarted later even if the Web
            // application itself fails to update.
            if (Options.AppSelection.Web)
            {
                // need it to stop WebStationService to allow app pools to stop
                serviceNames.Add(IisServiceName);
                updatedServices.Add(IisServiceName);
            }

            // The list is stopped in reverse order, so the IIS service appended last is stopped
            // first; for example, [A, B, w3svc] becomes [w3svc, B, A].
            serviceNames.Reverse();
            StopServices(serviceNames);
        }

        /// <summary>
        /// Creates backup of the selected applications.
        /// </summary>
        private void CreateBackup()
        {
            // The folder name has one-second resolution, so two updates started within the same
            // second share one backup folder, and the file copy overwrites the earlier backup.
            string backupDir = Path.Combine(InstallDir, "Backup", "Update_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
            Log.WriteLine(UseRussian ? "Резервное копирование выбранных приложений" :
                "Backup selected applications");
            Log.WriteLine(string.Format(UseRussian ? "Директория копии: {0}" :
                "Backup directory is {0}", backupDir));

            Directory.CreateDirectory(backupDir);

            foreach (AppItem appItem in AppItems.GetSelected(Options.AppSelection))
            {
                string sourceDir = Path.Combine(InstallDir, appItem.MainDirectory);
                string destDir = Path.Combine(backupDir, appItem.MainDirectory);

                // This exception propagates to Run's catch block before any app is updated, so
                // StartServices and WriteProductName are not reached.
                if (!Directory.Exists(sourceDir))
                {
                    // this is possible in case of update error
                    throw new Exception(string.Format(UseRussian ? "Директория приложения {0} не найдена." :
                        "Application directory {0} not found.", sourceDir));
                }

                Log.WriteLine(string.Format(UseRussian ? "Резервирование приложения {0}" :
                    "Backup {0} application", appItem.LocalName));
                CopyDirectory(new DirectoryInfo(sourceDir), new DirectoryInfo(destDir));
            }

            Log.WriteLine("");
        }

        /// <summary>
        /// Copies a directory and its subdirectories.
        /// </summary>
        private static void CopyDirectory(DirectoryInfo srcDirInfo, DirectoryInfo destDirInfo)
        {
            // https://learn.microsoft.com/en-us/dotnet/standard/io/how-to-copy-directories
            destDirInfo.Create();

            // Copy each subdirectory to the new location
            foreach (DirectoryInfo childDirInfo in srcDirInfo.EnumerateDirectories("*", SearchOption.TopDirectoryOnly))
            {
                // The tree is copied depth first: each subdirectory is created and filled
                // recursively before the files of the current level are copied.
                DirectoryInfo destChildDirInfo = destDirInfo.CreateSubdirectory(childDirInfo.Name);
                CopyDirectory(childDirInfo, destChildDirInfo);
            }

            // Copy each file to the new location
            foreach (FileInfo fileInfo in srcDirInfo.EnumerateFiles("*", SearchOption.TopDirectoryOnly))
            {
                // Overwrite is enabled, so files that already exist in the destination are
                // replaced instead of raising an error.
                fileInfo.CopyTo(Path.Combine(destDirInfo.FullName, fileInfo.Name), true);
            }
        }

        /// <summary>
        /// Updates the specified application.
        /// </summary>
        private bool UpdateApp(AppItem appItem)
        {
            try
            {
                Log.WriteLine(string.Format(UseRussian ? "Обновление приложения {0}" :
                    "Update {0} application", appItem.LocalName));
                // A missing archive or an extraction error throws here and is caught below, so the
                // remaining selected apps still get updated.
                UnzipApp(appItem);

                // A service name is recorded only after a successful unzip, so a failed app's
                // service is not restarted by Run.
                if (!string.IsNullOrEmpty(appItem.ServiceName))
                    updatedServices.Add(appItem.ServiceName);

                Log.WriteSuccess(string.Format(UseRussian ? "Обновление приложения {0} завершено успешно" :
                    "Update of {0} application has completed successfully", appItem.LocalName));
                return true;
            }
            catch (Exception ex)
            {
                Log.WriteError(string.Format(UseRussian ? "Обновление приложения {0} завершено с ошибкой:" :
                    "Update of {0} application has completed with an error:", appItem.LocalName));
                Log.WriteError(ex.Message);
                return false;
            }
            finally
            {
                Log.WriteLine("");
            }
        }

        /// <summary>
        /// Unzips the application archive.
        /// </summary>
        private void UnzipApp(AppItem appItem)
        {
            string zipFileName = Path.Combine(ArchiveDir, appItem.ArchiveFileName);
            Log.WriteLine(string.Format(UseRussian ? "Распаковка файлов приложения из {0}" :
                "Unzip application files from {0}", zipFileName));

            if (File.Exists(zipFileName))
            {
                // The prefixes use backslashes and end with a separator; for MainDirectory "App",
                // the entry "App\bin\x.dll" is extracted, while "App\config\a.xml" and
                // "App\storage\..." are skipped, which keeps installed settings and data.
                string archiveDir = appItem.MainDirectory + "\\";
                string archiveConfigDir = archiveDir + "config\\";
                string archiveStorageDir = archiveDir + "storage\\";

                // Read-only access with FileShare.Read lets other readers keep the archive open
                // during extraction.
                using var fileStream = new FileStream(zipFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                using var archive = new ZipArchive(fileStream, ZipArchiveMode.Read);

                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    // Zip entry names use '/', and they are converted so the prefix checks and
                    // Path.Combine work with Windows separators.
                    string entryName = entry.FullName.Replace('/', '\\');

                    if (entryName.StartsWith(archiveDir, StringComparison.OrdinalIgnoreCase) &&
                        !entryName.StartsWith(archiveConfigDir, StringComparison.OrdinalIgnoreCase) &&
                        !entryName.StartsWith(archiveStorageDir, StringComparison.OrdinalIgnoreCase))
                    {
                        string destFile = Path.Combine(InstallDir, entryName);
                        // For a directory entry such as "App\bin\", GetDirectoryName returns the
                        // path ending in "App\bin", so this call alone creates the directory, and
                        // the extraction below skips it.
                        Directory.CreateDirectory(Path.GetDirectoryName(destFile)!);

                        // если последний символ имени является разделителем каталогов,
                        // то это каталог - только создаём
                        if (entryName[^1] != '\\')
                            entry.ExtractToFile(destFile, true);
                    }
                }
            }
            else
            {
                throw new FileNotFoundException(string.Format(UseRussian ? "Файл {0} не найден" : "File {0} not found",
                    zipFileName), zipFileName);
            }
        }

        /// <summary>
        /// Runs the installation or update.
        /// </summary>
        public override bool Run(out string resultMessage)
        {
            bool errors = false;

            try
            {
                string headerText = string.Format(UseRussian ? "Обновление {0}" : "{0} Update", Options.ProductName);
                Log.WriteLine(headerText);
                Log.WriteLine(new string('-', headerText.Length));

                // A validation failure is thrown so that it lands in the common catch block, which
                // logs it and marks the run as failed before any service is stopped.
                if (!Options.Validate(SetupType.Update, out string errMsg))
                    throw new Exception(errMsg);

                CheckInstallDir();

                // останавливаем сервисы
                StopSelectedServices();

                // выполняем резервное копирование перед обновлением
                CreateBackup();

                // обновляем приложения
                // Each selected application is updated independently; a failure only sets the
                // errors flag.
                if (Options.AppSelection.Server && !UpdateApp(AppItems.Server))
                    errors = true;
                // Each app is updated independently, in a fixed order, whatever the result of the
                // apps before it.
                if (Options.AppSelection.Comm && !UpdateApp(AppItems.Comm))
                    errors = true;
                if (Options.AppSelection.Web && !UpdateApp(AppItems.Web))
                    errors = true;
                if (Options.AppSelection.Agent && !UpdateApp(AppItems.Agent))
                    errors = true;
                // The DevTools selection covers two archives, and each one is updated and checked
                // separately.
                if (Options.AppSelection.DevTools)
                {
                    if (!UpdateApp(AppItems.Admin))
                        errors = true;
                    if (!UpdateApp(AppItems.SchemeEditor))
                        errors = true;
                }

                // запускаем сервисы
                StartServices(updatedServices);

                // перезаписываем название продукта ввиду возможной перезаписи файлов
                WriteProductName();
            }
            catch (Exception ex)
            {
                // Any exception from validation, stopping, backup, restarting services or writing
                // the product name ends the run here, and all later steps are skipped.
                Log.WriteError(ex.Message);
                Log.WriteLine("");
                errors = true;
            }

            // The run fails if at least one app failed or an exception occurred; otherwise it
            // succeeds. The same message is returned to the caller and written to the log.
            if (errors)
            {
                resultMessage = UseRussian ? "Обновление завершено с ошибками" :
                    "Update has completed with errors";
                Log.WriteError(resultMessage);
                return false;
            }
            else
            {
                resultMessage = UseRussian ? "Обновление завершено успешно" :
                    "Update has completed successfully";
                Log.WriteSuccess(resultMessage);
                return true;
            }
        }
    }
}
