namespace ScadaSetup.Code
{
    /// <summary>
    /// Represents a page on the setup wizard.
    /// </summary>
    internal enum SetupStep
    {
        /// <summary>
        /// Pages are listed in the order the wizard shows them.
        /// </summary>
        Undefined,
        SetupType,
        Applications,
        InstallDir,
        WebParams,
        Ready,
        Progress
    }
}
