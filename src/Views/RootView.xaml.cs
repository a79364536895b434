/*
 * Main installer window. The parameterless constructor builds a view model with no bootstrapper;
 * the other passes the running bootstrapper and records the window handle. The Yes and No handlers
 * store the answer on the view model and then hide the in-window message; that is how that prompt
 * reports its result.
 */
using System.Windows;
using System.Windows.Interop;
using Wix.Jallavex.Setup.UI.ViewModels;

namespace Wix.Jallavex.Setup.UI.Views
{
    /// <summary>Interaction logic for RootView.xaml</summary>
    public partial class RootView
    {
        public RootView()
        {
            this.InitializeComponent();
            this.DataContext = new RootViewModel(this, null);
        }

        public RootView(WixBootstrapper wixBootstrapper)
        {
            this.InitializeComponent();
            var viewModel = new RootViewModel(this, wixBootstrapper);
            viewModel.Hwnd = new WindowInteropHelper(this).Handle;
            this.DataContext = viewModel;
        }
    
        public RootViewModel ViewModel
        {
            get { return (RootViewModel)this.DataContext; }
        }

        
        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            // The result is stored before ShowMessage is cleared, so code reacting to the hide
            // already sees the answer.
            this.ViewModel.MessageBoxResult = MahApps.Metro.Controls.Dialogs.MessageDialogResult.Negative;
            this.ViewModel.ShowMessage = false;
        }

          private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.MessageBoxResult = MahApps.Metro.Controls.Dialogs.MessageDialogResult.Affirmative;
            this.ViewModel.ShowMessage = false;
        }
    }
}
