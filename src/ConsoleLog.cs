using System;

namespace ScadaSetup.Code
{
    /// <summary>
    /// Writes the installation log to the console.
    /// <para>Выводит журнал установки в консоль.</para>
    /// </summary>
    internal class ConsoleLog : IInstallLog
    {
        /// <summary>
        /// Writes a line coloured by the message type.
        /// </summary>
        private static void Write(string text, LogMessageType messageType)
        {
            if (messageType != LogMessageType.Default)
            {
                Console.ForegroundColor = messageType == LogMessageType.Success ? ConsoleColor.Green :
                    messageType == LogMessageType.Warning ? ConsoleColor.Yellow : ConsoleColor.Red;
            }

            Console.WriteLine(text);
            Console.ResetColor();
        }

        public void WriteLine(string text) => Write(text, LogMessageType.Default);
        public void WriteSuccess(string text) => Write(text, LogMessageType.Success);
        public void WriteWarning(string text) => Write(text, LogMessageType.Warning);
        public void WriteError(string text) => Write(text, LogMessageType.Error);
    }
}
