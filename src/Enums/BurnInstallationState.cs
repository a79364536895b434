namespace Wix.Jallavex.Setup.UI.Enums
{
    /// <summary>
    /// Enum of possible installation states during install process
    /// <status value="Applied" meaning="Installer works for current session and wait for IO commands"/>
    /// </summary>
    public enum BurnInstallationState
    {
        /// <summary>
        /// Initializing is value 0, so an unassigned field of this type reads as Initializing.
        /// </summary>
        Initializing,
        Present,
        NotPresent,
        Newer,
        Applying,
        Applied,
        Failed
    }
}
