/*
 * Bootstrapper application registered for WiX through the assembly attribute. Run checks the .NET
 * release in the registry once and records quiet mode for uninstalls without full display. It
 * stores the UI dispatcher in a static, starts detection, shows the root window and pumps
 * messages. When the window's Closed handler shuts the dispatcher down, Run passes the view
 * model's FinalResult to Engine.Quit. Pages call back through the static reboot helper and through
 * CloseUIAndExit, which closes the window on its own dispatcher.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Microsoft.Win32;
using Wix.Jallavex.Setup.UI.Views;

[assembly: BootstrapperApplication(typeof(Wix.Jallavex.Setup.UI.WixBootstrapper))]

namespace Wix.Jallavex.Setup.UI
{
    public class WixBootstrapper : BootstrapperApplication
    {
        private RootView rootView;

        public static bool REQUIRED_DOTNET_INSTALL;

        private bool _quietMode;

        public static Dispatcher BootstrapperDispatcher { get; private set; }

        public bool IsQuietMode
        {
            get { return _quietMode; }
        }

        protected override void Run()
        {
            this.Engine.CloseSplashScreen();
            // Set when .NET 4.8 is missing, so the bundle has to install it. Evaluated once per run;
            // other pages read this static flag instead of querying the registry again.
            REQUIRED_DOTNET_INSTALL = !HasRequiredDotNet();

            // Quiet mode is set only for an uninstall launched without full display; other
            // non-full launches leave it false.
            if (this.Command.Display != Display.Full)
            {
                if (this.Command.Action == LaunchAction.Uninstall)
                {
                    this.Engine.Log(LogLevel.Verbose, "Launching Uninstall in Quiet Mode");
                    _quietMode = true;
                }
            }

            this.Engine.Log(LogLevel.Verbose, "Launching Installation Interface");
            // Kept static so page view models can post work to this UI thread.
            BootstrapperDispatcher = Dispatcher.CurrentDispatcher;

            this.rootView = new RootView(this);
            // Closing the window ends the message loop started below, which lets Run continue to
            // Engine.Quit.
            this.rootView.Closed += (sender, args) => BootstrapperDispatcher.InvokeShutdown();

            this.Engine.Detect();
            this.rootView.Show();
            Dispatcher.Run();

            this.Engine.Quit(this.rootView.ViewModel.FinalResult);
        }

        public void RunEXEWithPrivileges(string path)
        {
            IntPtr hwnd = new WindowInteropHelper(this.rootView).Handle;
            // Asks the engine to launch the approved executable registered under the id
            // RunOnceAfterInstallEXE, with the main window as owner.
            this.Engine.LaunchApprovedExe(hwnd, "RunOnceAfterInstallEXE", path, 2000);
        }

        public static void RestartWindows()
        {
            // Requests an immediate reboot through shutdown /r /t 0 without a console window; the
            // call does not wait for the process.
            Process.Start(new ProcessStartInfo("shutdown", "/r /t 0")
            {
                CreateNoWindow = true,
                UseShellExecute = false
            });
        }

        public static bool HasRequiredDotNet()
        {
            // Reads the 32-bit registry view; a missing key or Release value counts as not
            // installed.
            using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
            {
                if (ndpKey != null && ndpKey.GetValue("Release") != null)
                {
                    // Release must be stored as a DWORD; a value of any other type would make this
                    // cast throw.
                    return CheckDotNetVersion((int)ndpKey.GetValue("Release"));
                }
                return false;
            }
        }

        private static bool CheckDotNetVersion(int releaseKey)
        {
            // Example: a Release of 528049 passes, 461814 fails.
            return releaseKey >= 528040;
        }

        public void CloseUIAndExit()
        {
            string friendlyName = AppDomain.CurrentDomain.FriendlyName;
            // Writes one of two fixed strings to a file under the common application data folder,
            // choosing by whether the app domain name contains a marker substring. Any write
            // failure, such as a missing folder, is ignored.
            string mediaPathFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Fennedor\Jallavex.Stage\DefaultMediaPath.txt");
            try
            {
                File.WriteAllText(mediaPathFile, friendlyName.Contains("_ralvirix_") ? "RMedia" : "Media");
            }
            catch (Exception)
            {
            }

            if (this.rootView != null)
            {
                // Close is posted to the window's dispatcher so this can be called from any
                // thread; the close then fires the Closed handler that ends Run's loop.
                this.rootView.Dispatcher.BeginInvoke(new Action(() => this.rootView.Close()));
            }
        }
    }
}
