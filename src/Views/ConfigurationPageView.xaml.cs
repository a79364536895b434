/*
 * Hosts the configuration page, creating its view model from the shared root before loading the
 * XAML; that constructor may already advance past the page.
 */
using Wix.Jallavex.Setup.UI.ViewModels;

namespace Wix.Jallavex.Setup.UI.Views
{
    /// <summary>
    /// Interaction logic for ConfigurationPageView.xaml
    /// </summary>
    public partial class ConfigurationPageView : MahApps.Metro.Controls.MetroContentControl
    {
        public ConfigurationPageView(RootViewModel rootViewModel)
        {
            this.DataContext = new ConfigurationViewModel(rootViewModel);
            this.InitializeComponent();
        }
    }
}
