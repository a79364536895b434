/*
 * Uninstall page with cancel shown and enabled, whose next command ends the whole process at once
 * with exit code 0.
 */
using System;
using System.Windows.Input;
using Wix.Jallavex.Setup.UI.Classes;

namespace Wix.Jallavex.Setup.UI.ViewModels
{
    public class UninstallPageViewModel : PageViewModelBase
    {
        public UninstallPageViewModel(RootViewModel rootViewModel)
            : base(rootViewModel)
        {
            this.CancelButtonVisible = true;
            this.CanCancel = true;
        }

        public override ICommand NextCommand
        {
            get
            {
                return new BaseCommand(
                   executeAction: (o) =>
                   {
                       // Environment.Exit does not return, so neither the window close nor Run's
                       // Engine.Quit follows.
                       Environment.Exit(0);
                       return;
                   },
                   canExecuteAction: (o) =>
                   {
                       return true;
                   });
            }
        }
    }
}
