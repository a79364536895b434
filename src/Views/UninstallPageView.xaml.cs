using Wix.Jallavex.Setup.UI.ViewModels;

namespace Wix.Jallavex.Setup.UI.Views
{
    /// <summary>
    /// Interaction logic for UninstallPageView.xaml
    /// </summary>
    public partial class UninstallPageView : MahApps.Metro.Controls.MetroContentControl
    {
        /// <summary>
        /// Hosts the uninstall page, setting a new view model over the shared root as data context
        /// before loading the XAML.
        /// </summary>
        public UninstallPageView(RootViewModel rootViewModel)
        {
            this.DataContext = new UninstallPageViewModel(rootViewModel);
            this.InitializeComponent();
        }
    }
}
