namespace Wix.Jallavex.Setup.UI.Enums
{
    /// <summary>
    /// The different modes of installation of the product
    /// </summary>
    public enum InstallationMode
    {
        /// <summary>
        /// Undefined is value 0 and so is the default of any unset field.
        /// </summary>
        Undefined,
        Install,
        Uninstall,
        Repair,
        Upgrade,
        Cancel
    }
}
