namespace ScadaSetup.Code
{
    /// <summary>
    /// Specifies the type of log message.
    /// <para>Задает тип сообщения журнала.</para>
    /// </summary>
    public enum LogMessageType
    {
        /// <summary>
        /// The default color for the specific log display.
        /// </summary>
        Default,

        /// <summary>
        /// Success message.
        /// </summary>
        Success,

        /// <summary>
        /// Warning message.
        /// </summary>
        Warning,

        /// <summary>
        /// Error message.
        /// </summary>
        Error
    }
}
