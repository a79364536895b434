/*
 * Final page for a failed run: only Done and the log button are visible. When the run found the
 * required .NET missing, Done reads an installer folder from the machine registry and appends the
 * running executable's file name. It then asks the engine to launch that path through its
 * approved-exe call and offers a restart. In every case it then closes the root window.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Input;
using Wix.Jallavex.Setup.UI.Classes;
using Wix.Jallavex.Setup.UI.Properties;

namespace Wix.Jallavex.Setup.UI.ViewModels
{
    public class FinishErrorPageViewModel : PageViewModelBase
    {
        public FinishErrorPageViewModel(RootViewModel rootViewModel)
            : base(rootViewModel)
        {
            this.NextButtonText = "Done";
            this.NextButtonVisible = true;
            this.CancelButtonVisible = false;
            this.BackButtonVisible = false;
            this.LogButtonVisible = true;
        }

        public override ICommand NextCommand
        {
            get
            {
                // A new command is built on each read of the property, and it can always execute.
                return new BaseCommand(
                    executeAction: (o) =>
                    {
                        if (WixBootstrapper.REQUIRED_DOTNET_INSTALL)
                        {
                            string installDir = "";
                            // Any failure here, such as a missing key or value, is swallowed and
                            // leaves installDir empty, which skips both the relaunch and the
                            // restart prompt.
                            try
                            {
                                string regKey = @"SOFTWARE\WOW6432Node\Fennedor";
                                installDir = Registry.LocalMachine.OpenSubKey(regKey, RegistryKeyPermissionCheck.ReadSubTree).GetValue("InstallerEXEPath").ToString();
                            }
                            catch { }

                            if (!string.IsNullOrWhiteSpace(installDir))
                            {
                                string executableFileName = string.Empty;
                                try
                                {
                                    // Only the file name of the running process is kept; if
                                    // reading the main module fails, the name stays empty.
                                    executableFileName = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);
                                }
                                catch
                                {
                                }

                                // Plain concatenation, so the stored folder must end with a
                                // separator: folder C:\Setup\ and file setup.exe give
                                // C:\Setup\setup.exe.
                                var executableFilePath = installDir + executableFileName;

                                if (!string.IsNullOrWhiteSpace(executableFilePath))
                                {
                                    (this.Bootstrapper as WixBootstrapper).RunEXEWithPrivileges(executableFilePath);
                                }
                                // Restarts only on OK; on Cancel the window still closes below.
                                if (System.Windows.Forms.MessageBox.Show(string.Format(Resources.InstallerWillResumeAfterReboot, this.RootViewModel.ProductVersionString), Resources.RestartNow, System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.OK)
                                {
                                    WixBootstrapper.RestartWindows();
                                }
                            }
                        }

                        // Closing the window lets Run hand the apply's result to Engine.Quit.
                        this.RootViewModel.InstallerRootView.Close();
                    }
                    , canExecuteAction: (o) =>
                    {
                        return true;
                    });
            }
        }
    }
}
