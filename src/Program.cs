using System;
using System.Linq;
using System.Reflection;
using ScadaSetup.Code.Install;
using ScadaSetup.Code.Options;

namespace ScadaSetup.Code
{
    /// <summary>
    /// Updates the installation: ScadaSetup.exe INSTALL_DIR APP...
    /// <para>Обновляет установку: ScadaSetup.exe ДИРЕКТОРИЯ ПРИЛОЖЕНИЕ...</para>
    /// </summary>
    internal static class Program
    {
        public static int Main(string[] args)
        {
            var options = new SetupOptions { InstallDir = args.FirstOrDefault() };
            var log = new ConsoleLog();

            // APP is Server, Comm, Web, Agent or DevTools in any case
            foreach (string app in args.Skip(1))
            {
                PropertyInfo property = typeof(AppSelection).GetProperty(app,
                    BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);

                if (property == null)
                {
                    log.WriteError(string.Format(InstallerBase.UseRussian ? "Неизвестное приложение {0}" :
                        "Unknown application {0}", app));
                    return 2;
                }

                property.SetValue(options.AppSelection, true);
            }

            return new Updater(AppDomain.CurrentDomain.BaseDirectory, options, log).Run(out _) ? 0 : 1;
        }
    }
}
