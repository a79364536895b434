/*
 * Hosts the features page, whose new view model reads the root's shared package list, set as data
 * context before the XAML loads.
 */
using System.Windows.Controls;
using Wix.Jallavex.Setup.UI.ViewModels;

namespace Wix.Jallavex.Setup.UI.Views
{
    /// <summary>Interaction logic for FeaturesPageView.xaml</summary>
    public partial class FeaturesPageView : MahApps.Metro.Controls.MetroContentControl
    {
        public FeaturesPageView(RootViewModel rootViewModel)
        {
            this.DataContext = new FeaturesPageViewModel(rootViewModel);
            this.InitializeComponent();
        }
    }
}
