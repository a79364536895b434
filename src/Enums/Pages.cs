/*
 * Lists the setup pages, where None means no neighbouring or current page.
 */
namespace Wix.Jallavex.Setup.UI.Enums
{
    public enum Pages
    {
        WelcomePage,
        FeaturesPage,
        ConfigurationPage,
        ProgressPage,
        FinishPage,
        FinishErrorPage,
        UninstallPage,
        WaitPage,
        None
    }
}
