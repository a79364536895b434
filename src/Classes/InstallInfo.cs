/*
 * Holds the chosen install folder in one process-wide static, starting empty.
 */
namespace Wix.Jallavex.Setup.UI.Classes
{
    public class InstallInfo
    {
        #region Public Fields

        public static string InstallFolder = "";

        #endregion
    }
}
