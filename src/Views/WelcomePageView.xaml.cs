using Wix.Jallavex.Setup.UI.ViewModels;

namespace Wix.Jallavex.Setup.UI.Views
{
    /// <summary>
    /// Interaction logic for WelcomePageView.xaml
    /// </summary>
    public partial class WelcomePageView : MahApps.Metro.Controls.MetroContentControl
    {
        /// <summary>
        /// Hosts the welcome page; here InitializeComponent runs before the data context is set,
        /// unlike in the sibling pages.
        /// </summary>
        public WelcomePageView(RootViewModel rootViewModel)
        {
            this.InitializeComponent();
            this.DataContext = new WelcomePageViewModel(rootViewModel);
        }
    }
}
