/*
 * Hosts the success finish page with a new view model over the shared root. A Loaded handler is
 * attached, but its body is empty, so loading triggers nothing.
 */
using System.Windows;
using Wix.Jallavex.Setup.UI.ViewModels;

namespace Wix.Jallavex.Setup.UI.Views
{
    /// <summary>
    /// Interaction logic for FinishPageView.xaml
    /// </summary>
    public partial class FinishPageView : MahApps.Metro.Controls.MetroContentControl
    {
        public FinishPageView(RootViewModel rootViewModel)
        {
            this.DataContext = new FinishPageViewModel(rootViewModel);
            this.InitializeComponent();
            this.Loaded += FinishPageView_Loaded;
        }

        private void FinishPageView_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
