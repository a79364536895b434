namespace Wix.Jallavex.Setup.UI.Enums
{
    /// <summary>
    /// The different end results of the intallation
    /// </summary>
    public enum InstallationResult
    {
        /// <summary>
        /// Unknown is value 0 and so is the default of any unset field.
        /// </summary>
        Unknown,
        Success,
        SuccessRestartRequired,
        Canceled,
        Error
    }
}
