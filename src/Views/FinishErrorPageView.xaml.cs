/*
 * Hosts the failure finish page, setting a new view model over the shared root as data context
 * before loading the XAML.
 */
using Wix.Jallavex.Setup.UI.ViewModels;

namespace Wix.Jallavex.Setup.UI.Views
{
    /// <summary>
    /// Interaction logic for FinishErrorPageView.xaml
    /// </summary>
    public partial class FinishErrorPageView : MahApps.Metro.Controls.MetroContentControl
    {
        public FinishErrorPageView(RootViewModel rootViewModel)
        {
            this.DataContext = new FinishErrorPageViewModel(rootViewModel);
            this.InitializeComponent();
        }
    }
}
