namespace Wix.Jallavex.Setup.UI.ViewModels
{
    /// <summary>
    /// First page: the install folder, read from and written back to the bundle variable that the
    /// configuration names.
    /// </summary>
    public class WelcomePageViewModel : PageViewModelBase
    {
        private readonly ConfigurationItemViewModel _installDir;

        public WelcomePageViewModel(RootViewModel rootViewModel)
            : base(rootViewModel)
        {
            _installDir = new ConfigurationItemViewModel(this.Bootstrapper, null, rootViewModel.Configuration.Ui.Pages.Welcome.InstallDirVariable);
            rootViewModel.InstallFolder = _installDir.Value;
        }

        public string InstallFolder
        {
            get
            {
                return this.RootViewModel.InstallFolder;
            }
            set
            {
                _installDir.Value = value;
                this.RootViewModel.InstallFolder = value;
                this.NotifyOfPropertyChange(() => InstallFolder);
            }
        }
    }
}
