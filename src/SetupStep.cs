namespace ScadaSetup.Code
{
    /// <summary>
    /// Represents a page on the setup wizard.
    /// Pages are listed in the order the wizard shows them.
    /// </summary>
    internal enum SetupStep
    {
        Undefined,
        SetupType,
        Applications,
        InstallDir,
        WebParams,
        Ready,
        Progress
    }
}
