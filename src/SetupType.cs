namespace ScadaSetup.Code
{
    /// <summary>
    /// Specifies a type of setup.
    /// </summary>
    public enum SetupType
    {
        /// <summary>
        /// Undefined means no setup type has been chosen yet.
        /// </summary>
        Undefined,
        Install,
        Update,
        Uninstall
    }
}
