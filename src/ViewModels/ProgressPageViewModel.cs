using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Wix.Jallavex.Setup.UI.ViewModels
{
    /// <summary>
    /// Shown while installing: plans the install, which applies once planned; only Cancel is
    /// available, as on the wait page.
    /// </summary>
    public class ProgressPageViewModel : WaitPageViewModel
    {
        public ProgressPageViewModel(RootViewModel rootViewModel)
            : base(rootViewModel)
        {
            rootViewModel.PlanAction(LaunchAction.Install);
        }
    }
}
