namespace ScadaSetup.Code.Options
{
    /// <summary>
    /// Represents the applications selected for setup.
    /// <para>Представляет приложения, выбранные для установки.</para>
    /// </summary>
    public class AppSelection
    {
        public bool Server { get; set; }
        public bool Comm { get; set; }
        public bool Web { get; set; }
        public bool Agent { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Administrator and Scheme Editor are selected.
        /// </summary>
        public bool DevTools { get; set; }
    }
}
