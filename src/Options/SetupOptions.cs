using System.Linq;
using ScadaSetup.Code.Install;

namespace ScadaSetup.Code.Options
{
    /// <summary>
    /// Represents setup options.
    /// <para>Представляет параметры установки.</para>
    /// </summary>
    public class SetupOptions
    {
        public string ProductName { get; set; } = "SCADA";
        public string InstallDir { get; set; }
        public AppSelection AppSelection { get; } = new();

        /// <summary>
        /// Validates the options for the specified setup type.
        /// </summary>
        public bool Validate(SetupType setupType, out string errMsg)
        {
            bool ru = InstallerBase.UseRussian;

            if (string.IsNullOrEmpty(InstallDir))
                errMsg = ru ? "Директория установки не указана." : "Installation directory is not specified.";
            else if (!AppItems.GetSelected(AppSelection).Any())
                errMsg = ru ? "Не выбрано ни одного приложения." : "No application is selected.";
            else
                errMsg = "";

            return errMsg == "";
        }
    }
}
