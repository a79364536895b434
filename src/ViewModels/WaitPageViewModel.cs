/*
 * Waiting page: only cancel is visible and enabled, while next is hidden and disabled. Its next
 * command, if run, ends the process with exit code 0.
 */
using System;
using System.Windows.Input;
using Wix.Jallavex.Setup.UI.Classes;

namespace Wix.Jallavex.Setup.UI.ViewModels
{
    public class WaitPageViewModel : PageViewModelBase
    {
        public WaitPageViewModel(RootViewModel rootViewModel)
            : base(rootViewModel)
        {
            this.NextButtonText = "Close";
            this.NextButtonVisible = false;
            this.CancelButtonVisible = true;
            this.BackButtonVisible = false;
            this.CanCancel = true;
            this.CanBack = false;
            this.CanNext = false;
        }

        public override ICommand NextCommand
        {
            get
            {
                return new BaseCommand(
                    executeAction: (o) =>
                    {
                        // Terminates immediately, so Run never reaches its Engine.Quit call.
                        Environment.Exit(0);
                        return;
                    }
                   , canExecuteAction: (o) =>
                   {
                       return true;
                   });
            }
        }
    }
}
