/*
 * Hosts the progress page, setting a new view model built from the shared root as data context
 * before loading the XAML.
 */
using Wix.Jallavex.Setup.UI.ViewModels;

namespace Wix.Jallavex.Setup.UI.Views
{
    /// <summary>
    /// Interaction logic for ProgressPageView.xaml
    /// </summary>
    public partial class ProgressPageView : MahApps.Metro.Controls.MetroContentControl
    {
        public ProgressPageView(RootViewModel rootViewModel)
        {
            this.DataContext = new ProgressPageViewModel(rootViewModel);
            this.InitializeComponent();
        }
    }
}
