using Wix.Jallavex.Setup.UI.ViewModels;

namespace Wix.Jallavex.Setup.UI.Views
{
    /// <summary>
    /// Interaction logic for WaitPageView.xaml
    /// </summary>
    public partial class WaitPageView : MahApps.Metro.Controls.MetroContentControl
    {
        /// <summary>
        /// Hosts the waiting page, setting a new view model over the shared root as data context
        /// before loading the XAML.
        /// </summary>
        public WaitPageView(RootViewModel rootViewModel)
        {
            this.DataContext = new WaitPageViewModel(rootViewModel);
            this.InitializeComponent();
        }
    }
}
