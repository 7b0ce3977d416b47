namespace ScadaSetup.Code
{
    /// <summary>
    /// Defines functionality to write the installation log.
    /// <para>Определяет функциональность для записи журнала установки.</para>
    /// </summary>
    public interface IInstallLog
    {
        /// <summary>
        /// Writes a line of the default type.
        /// </summary>
        void WriteLine(string text);

        /// <summary>
        /// Writes a success message.
        /// </summary>
        void WriteSuccess(string text);

        /// <summary>
        /// Writes a warning.
        /// </summary>
        void WriteWarning(string text);

        /// <summary>
        /// Writes an error message.
        /// </summary>
        void WriteError(string text);
    }
}
