/*
 * Success page. After a fresh install it pre-ticks a restart option for one product id, or a
 * launch option for all others; in other modes neither is shown or set. Done does not act inline:
 * it posts to the bootstrapper's dispatcher a 100 ms timer. The tick handler stops the timer and
 * either shows the reboot prompt or starts the application. It then calls CloseUIAndExit.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Wix.Jallavex.Setup.UI;
using Wix.Jallavex.Setup.UI.Classes;
using Wix.Jallavex.Setup.UI.Enums;

namespace Wix.Jallavex.Setup.UI.ViewModels
{
    public class FinishPageViewModel : PageViewModelBase
    {
        private bool _ShowRestartPC;
        private bool _RestartPC;

        private bool _ShowLaunchJallavex;
        private bool _LaunchJallavex;
        private bool _isInstalling;

        public FinishPageViewModel(RootViewModel rootViewModel)
            : base(rootViewModel)
        {
            this.NextButtonText = "Done";
            this.NextButtonVisible = true;
            this.CancelButtonVisible = false;
            this.BackButtonVisible = false;
            this.LogButtonVisible = true;

            // Only Install mode gets a follow-up option, and the restart and launch defaults are
            // exclusive of each other here.
            if (rootViewModel.InstallationMode == InstallationMode.Install)
            {
                if (rootViewModel.ProductID == ProductIDEnum.IWB)
                {
                    this.ShowRestartPC = true;
                    this.RestartPC = true;
                }
                else
                {
                    this.ShowLaunchJallavex = true;
                    this.LaunchJallavex = true;
                }
            }
        }

        public bool ShowRestartPC
        {
            get
            {
                return this._ShowRestartPC;
            }
            set
            {
                this._ShowRestartPC = value;
                this.NotifyOfPropertyChange(() => this.ShowRestartPC);
            }
        }

        public bool RestartPC
        {
            get
            {
                return this._RestartPC;
            }
            set
            {
                this._RestartPC = value;
                this.NotifyOfPropertyChange(() => this.RestartPC);
            }
        }

        public bool ShowLaunchJallavex
        {
            get
            {
                return this._ShowLaunchJallavex;
            }
            set
            {
                this._ShowLaunchJallavex = value;
                this.NotifyOfPropertyChange(() => this.ShowLaunchJallavex);
            }
        }

        public bool LaunchJallavex
        {
            get
            {
                return this._LaunchJallavex;
            }
            set
            {
                this._LaunchJallavex = value;
                this.NotifyOfPropertyChange(() => this.LaunchJallavex);
            }
        }

        /// <summary>
        /// Checkbox caption built from the root's product version string.
        /// </summary>
        public string LaunchJallavexText { get { return "Launch " + this.RootViewModel.ProductVersionString; } }

        public bool IsInstalling
        {
            get { return this._isInstalling; }
            private set
            {
                this._isInstalling = value;
                this.NotifyOfPropertyChange(() => IsInstalling);
            }
        }

        public override ICommand NextCommand
        {
            get
            {
                return new BaseCommand(
                   executeAction: (o) =>
                   {
                       // Work is posted to the dispatcher captured in Run, and a short timer
                       // defers it further, so the command handler returns before any prompt or
                       // launch.
                       WixBootstrapper.BootstrapperDispatcher.BeginInvoke(new Action(() =>
                       {
                           DispatcherTimer timer = new();

                           timer.Interval = TimeSpan.FromMilliseconds(100);
                           timer.Tick += Timer_Tick;
                           timer.Start();
                       }));
                   }
                   , canExecuteAction: (o) =>
                   {
                       return true;
                   });
            }
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            (sender as DispatcherTimer).Stop();

            // The timer was stopped above, so this runs once per press. Restart takes priority
            // over launch. Cancel on the prompt skips the reboot, but the UI still closes.
            if (this.RestartPC)
            {
                if (MessageBox.Show("Reboot windows now?", "PC Restart", MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.Cancel)
                {
                    WixBootstrapper.RestartWindows();
                }
            }
            else if (this.LaunchJallavex && this.RootViewModel.InstallFolder != null)
            {
                // Starts the application executable from the install folder; a null folder skips
                // the launch without any message.
                _ = System.Diagnostics.Process.Start(Path.Combine(this.RootViewModel.InstallFolder, "Jallavex.Suite.App.exe"));
            }

            // Reached on every path, after any reboot request or launch.
            this.RootViewModel.Bootstrapper.CloseUIAndExit();
        }
    }
}
