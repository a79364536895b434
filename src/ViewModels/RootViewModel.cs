/*
 * Runs the wizard window of a Burn bootstrapper application by subscribing to the engine's detect,
 * plan and apply events and turning their results into page changes and install requests. The
 * constructor checks the executable's architecture, loads configuration, builds PackagesList from
 * the bundle metadata, and only then hooks the engine events. Detection fills
 * detectedPackageStates and flags such as newerVersionAlreadyInstalled, which DetectComplete reads
 * to choose the downgrade dialog or the first page. A command, or quiet mode, calls PlanAction;
 * the plan handlers turn the user's package and feature selections into requests, PlanComplete
 * starts Apply, and ApplyComplete chooses the finish or error page. Engine handlers queue their UI
 * work on the bootstrapper dispatcher, and dialogs go through bindable message properties that
 * ShowMessageAsync polls.
 */
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Wix.Jallavex.Setup.UI.Classes;
using Wix.Jallavex.Setup.UI.Classes.Configuration;
using Wix.Jallavex.Setup.UI.Enums;
using Wix.Jallavex.Setup.UI.Properties;
using Wix.Jallavex.Setup.UI.Views;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Resources;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Action = System.Action;
using Environment = System.Environment;
using FeatureInfo = Wix.Jallavex.Setup.UI.Classes.FeatureInfo;
using Path = System.IO.Path;
using StringComparer = System.StringComparer;

namespace Wix.Jallavex.Setup.UI.ViewModels
{
    /// <summary>
    /// Bound view model for the root window; its state is written both from engine callbacks and
    /// from UI commands, so most bound properties raise change notifications.
    /// </summary>
    public sealed class RootViewModel : Caliburn.Micro.PropertyChangedBase
    {

        public string FinishInformation { get; private set; }

        /// <summary>
        /// Holds the engine's text from the last Error event, so the error page can show why the
        /// apply failed.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return _ErrorMessage;
            }
            set
            {
                _ErrorMessage = value;
                NotifyOfPropertyChange(() => ErrorMessage);
            }
        }
        private string _ErrorMessage;

        public string FeaturesInformation { get; private set; }

        /// <summary>
        /// Derived from InstallBundleVersion, which DetectBegin fills from WixBundleVersion; for
        /// example "1.2.3" yields "Version 1.2.3", and no version yields an empty string.
        /// </summary>
        public string VersionInformation
        {
            get
            {
                if (InstallBundleVersion == null)
                    return "";
                return "Version " + InstallBundleVersion;
            }
        }

        /// <summary>
        /// Returns an empty string in place of null, so a binding never receives null.
        /// </summary>
        public string ProductInformation
        {
            get
            {
                if (ExistingProductCode == null)
                    return "";
                return ExistingProductCode;
            }
        }

        /// <summary>
        /// Engine wrapper whose events InitEvents subscribes to; it is assigned in the constructor
        /// right after CheckCPU.
        /// </summary>
        public WixBootstrapper Bootstrapper { get; set; }
        /// <summary>
        /// Parent window handle that PlanComplete passes to Engine.Apply.
        /// </summary>
        public IntPtr Hwnd { get; set; }

        /// <summary>
        /// Set by DetectRelatedBundle when the engine reports a downgrade; DetectComplete reads it
        /// to show the downgrade dialog in place of the wizard pages.
        /// </summary>
        private bool newerVersionAlreadyInstalled;
        /// <summary>
        /// Mirrors the WixBundleInstalled variable read in DetectBegin.
        /// </summary>
        private bool bundleAlreadyInstalled;
        /// <summary>
        /// Stays null until DetectBegin reads a non-empty WixBundleVersion.
        /// </summary>
        private string InstallBundleVersion { get; set; }
        /// <summary>
        /// Version of the newer installed bundle, shown in the downgrade dialog text.
        /// </summary>
        private string NewerInstalledBundleVersion { get; set; }
        private string ExistingProductCode { get; set; }
        /// <summary>
        /// Engine log file path; ShowLogCommand copies it only when HaveLogFile is true.
        /// </summary>
        private string WixBundleLogPath { get; set; }
        private string WixBundleName { get; set; }
        private string ExeBundleName { get; set; }
        private string WixBundleProviderKey { get; set; }
        private string WixBundleOriginalSource { get; set; }
        private string SystemProgramData { get; set; }
        private string BootstrapperName { get; set; }
        /// <summary>
        /// Cache path of this bundle's executable, composed in DetectBegin and also written to the
        /// UNINSTALLER_PATH engine variable.
        /// </summary>
        private string BundleCachePath { get; set; }

        /// <summary>
        /// True while the bundle is detected as installed; DetectBegin sets the state from
        /// e.Installed, and the Repair, Uninstall and quiet paths reset it to NotPresent after
        /// calling PlanAction.
        /// </summary>
        public bool IsUninstalling
        {
            get { return BurnInstallationState == BurnInstallationState.Present; }
        }

        public bool IsUpgrading
        {
            get
            {
                // Upgrade option is not available at the moment
                return false;
            }
        }

        public string CancelText { get; } = Resources.Cancel;

        public string UninstallText { get; } = Resources.Uninstall;

        /// <summary>
        /// Becomes true only when DetectBegin finds the log file on disk; ShowLogCommand does
        /// nothing while it is false.
        /// </summary>
        public bool HaveLogFile { get; private set; }

        /// <summary>
        /// Exposing this control is a bit scuzzy, but it's straight-forward and simple.  A nicer solution is possible.
        /// </summary>
        public RootView InstallerRootView
        {
            get;
        }

        /// <summary>
        /// Chosen in DetectComplete; ApplyComplete reads it to use the upgrade finish text.
        /// </summary>
        public InstallationMode InstallationMode { get; set; }

        /// <summary>
        /// The Error and ResolveSource handlers write this before ApplyComplete reads it, so Error
        /// or Canceled sends the user to the error page even when the engine status is success.
        /// </summary>
        public InstallationResult InstallationResult { get; set; }

        /// <summary>
        /// Raw status from ApplyComplete; a negative value is handled as failure there.
        /// </summary>
        public int FinalResult { get; private set; }

        /// <summary>
        /// Created in InitializePageSequence, or on demand by SetCurrentPage when a page is
        /// requested before detection completes.
        /// </summary>
        public PageController PageController { get; private set; }

        public Configuration Configuration { get; private set; }

        public List<PackageItemViewModel> PackagesList { get; private set; }
        
        /// <summary>
        /// Once true, every later Progress callback answers Cancel, so a running apply stops and
        /// rolls back.
        /// </summary>
        public bool IsCancelled { get; set; }

        /// <summary>
        /// Set by ApplyComplete on the interactive path only; the Shutdown handler reads it to ask
        /// the engine for a restart.
        /// </summary>
        public bool RestartRequired { get; set; }

        /// <summary>
        /// Set as soon as the cancel command runs, before the user answers the confirmation.
        /// </summary>
        public bool InstallCancelled { get; set; }

        /// <summary>
        /// Bindable property with change notification; the same getter/setter pattern is repeated
        /// for the properties below.
        /// </summary>
        public String InstallFolder { get { return _InstallFolder; } set { _InstallFolder = value; NotifyOfPropertyChange(() => InstallFolder); } }
        private String _InstallFolder;

        /// <summary>
        /// The page control shown in the window; it is assigned through the page controller.
        /// </summary>
        public System.Windows.FrameworkElement CurrentControl { get { return _currentControl; } set { _currentControl = value; NotifyOfPropertyChange(() => CurrentControl); } }
        private System.Windows.FrameworkElement _currentControl;

        /// <summary>
        /// Raises a notification, so bindings that depend on the installed state refresh when
        /// detection or a command changes it.
        /// </summary>
        public BurnInstallationState BurnInstallationState { get { return _burnInstallationState; } set { _burnInstallationState = value; NotifyOfPropertyChange(() => BurnInstallationState); } }
        private BurnInstallationState _burnInstallationState;

        public String ProductVersionString { get { return _ProductVersionString; } set { _ProductVersionString = value; NotifyOfPropertyChange(() => ProductVersionString); } }
        private String _ProductVersionString;

        public String CopyrightString { get { return _CopyrightString; } set { _CopyrightString = value; NotifyOfPropertyChange(() => CopyrightString); } }
        private String _CopyrightString;

        /// <summary>
        /// Parsed from the ProductID engine variable in the constructor and used to pick the
        /// product name and icon.
        /// </summary>
        public ProductIDEnum ProductID { get { return _ProductID; } set { _ProductID = value; NotifyOfPropertyChange(() => ProductID); } }
        private ProductIDEnum _ProductID;

        public BitmapImage ProductIcon { get { return _ProductIcon; } set { _ProductIcon = value; NotifyOfPropertyChange(() => ProductIcon); } }
        private BitmapImage _ProductIcon;

        /// <summary>
        /// Direction of the page transition animation; it starts as Left.
        /// </summary>
        public TransitionType TransitionType { get { return _transitionType; } set { _transitionType = value; NotifyOfPropertyChange(() => TransitionType); } }
        private TransitionType _transitionType;

        /// <summary>
        /// Detected state per package id, keyed case-insensitively; DetectPackageComplete fills it
        /// and PlanPackageBegin reads it for the services packages.
        /// </summary>
        private readonly Dictionary<string, PackageState> detectedPackageStates = new Dictionary<string, PackageState>(StringComparer.OrdinalIgnoreCase);

        private const bool newbundlesToUpgrade = false;
        /// <summary>
        /// Bundle ids that PlanRelatedBundle compares ordinally with each related bundle; a match
        /// is planned as Absent.
        /// </summary>
        private readonly IList<string> bundlesToUpgrade;

        //#########################################################################################

        public RootViewModel(RootView rootView, WixBootstrapper bootstrapper)
        {
            // The view is stored before CheckCPU runs; CheckCPU's exit lambda reads Bootstrapper
            // only when the dispatcher runs it, not when it is queued.
            InstallerRootView = rootView;
            CheckCPU();

            Bootstrapper = bootstrapper;

            bundlesToUpgrade = new List<string>();

            TransitionType = TransitionType.Left;

            FinishInformation = Resources.InstallationFinishedSuccessfully;


            FeaturesInformation = Resources.DetectedComponents;



            BurnInstallationState = BurnInstallationState.NotPresent;

            // Configuration loads before the product switch and before package setup, so both can
            // rely on it.
            Configuration = ConfigurationLoader.Load();

            // Enum.Parse matches the variable text against member names case-sensitively and
            // throws if the variable is missing or names no member, which aborts construction.
            ProductID = (ProductIDEnum)Enum.Parse(typeof(ProductIDEnum), Bootstrapper.Engine.StringVariables["ProductID"]);

            // IWB and WALL each get their own title and icon; every other value, PRO included,
            // falls through to the default branch.
            if (ProductID == ProductIDEnum.IWB)
            {
                ProductVersionString = "Jallavex SUITE IWB";
		ProductIcon = new BitmapImage(new Uri("pack://application:,,,/Wix.Jallavex.Suite.Setup.UI;component/Images/IWB_Launcher.png"));
            }
            else if (ProductID == ProductIDEnum.WALL)
            {
                ProductVersionString = "Jallavex SUITE WALL";
				ProductIcon = new BitmapImage(new Uri("pack://application:,,,/Wix.Jallavex.Suite.Setup.UI;component/Images/WALL Launcher.ico"));
            }
            else
            {
                ProductVersionString = "Jallavex SUITE PRO";
		ProductIcon = new BitmapImage(new Uri("pack://application:,,,/Wix.Jallavex.Suite.Setup.UI;component/Images/PRO_launcher.png"));
            }

            // The year comes from the local clock at the time the window is built.
            CopyrightString = String.Format("Copyright (C) {0} by Fennedor", DateTime.Now.Year);

            // Packages are built before the events are hooked, so PackagesList exists before any
            // detect handler looks a package up.
            InitPackages();

            InitEvents();
        }

        /// <summary>
        /// Compares the running executable's file name with the OS bitness: for example, a name
        /// containing "x86" on a 64-bit OS fails with the hint to use the 64-bit installer, and a
        /// name containing neither marker always passes.
        /// </summary>
        private void CheckCPU()
        {

            // Contains is an ordinal, case-sensitive check, so "X64" in the file name does not
            // match.
            string filename = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);
            bool is64Bit = Environment.Is64BitOperatingSystem;
            bool failed = false;
            string errormsg = "";

            if ((filename.Contains("x86")) && is64Bit)
            {
                failed = true;
                errormsg = "run the 64 bit installer instead.";
            }
            else if ((filename.Contains("x64")) && !is64Bit)
            {
                failed = true;
                errormsg = "run the 32 bit installer instead.";
            }
            // The constructor still runs to the end after a failure; the exit is queued on the
            // dispatcher and happens once the message box is closed and the queued call runs.
            if (failed)
            {
                System.Windows.MessageBox.Show("Wrong Version of windows, " + errormsg, "Error!");
                WixBootstrapper.BootstrapperDispatcher.BeginInvoke((Action)(() =>
                {
                    Bootstrapper.CloseUIAndExit();
                }));
            }
        }

        /// <summary>
        /// Each handler is attached once per view model instance and never detached; the engine
        /// raises these events in order: detect, plan, then apply.
        /// </summary>
        private void InitEvents()
        {
            Bootstrapper.DetectBegin += Bootstrapper_DetectBegin;
            Bootstrapper.DetectComplete += Bootstrapper_DetectComplete;
            Bootstrapper.DetectPackageBegin += Bootstrapper_DetectPackageBegin;
            Bootstrapper.DetectPackageComplete += Bootstrapper_DetectPackageComplete;
            Bootstrapper.DetectRelatedBundle += Bootstrapper_DetectRelatedBundle;
            Bootstrapper.DetectRelatedMsiPackage += Bootstrapper_DetectRelatedMsiPackage;
            Bootstrapper.PlanPackageBegin += Bootstrapper_PlanPackageBegin;
            Bootstrapper.PlanMsiFeature += Bootstrapper_PlanMsiFeature;
            Bootstrapper.PlanPackageComplete += Bootstrapper_PlanPackageComplete;
            Bootstrapper.PlanRelatedBundle += Bootstrapper_PlanRelatedBundle;
            Bootstrapper.PlanBegin += Bootstrapper_PlanBegin;
            Bootstrapper.PlanComplete += Bootstrapper_PlanComplete;
            Bootstrapper.ApplyBegin += Bootstrapper_ApplyBegin;
            Bootstrapper.ApplyComplete += Bootstrapper_ApplyComplete;
            Bootstrapper.ApplyPhaseCount += Bootstrapper_ApplyPhaseCount;
            Bootstrapper.Progress += Bootstrapper_Progress;
            Bootstrapper.Error += Bootstrapper_Error;
            Bootstrapper.Shutdown += Bootstrapper_Shutdown;
            Bootstrapper.ResolveSource += Bootstrapper_ResolveSource;
            Bootstrapper.DetectUpdate += Bootstrapper_DetectUpdate;
        }

        /// <summary>
        /// The engine reads e.Result when shutting down; it is changed only when the apply reported
        /// that a restart is needed.
        /// </summary>
        void Bootstrapper_Shutdown(object sender, ShutdownEventArgs e)
        {
            if (RestartRequired)
                e.Result = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result.Restart;
        }

        /// <summary>
        /// This method initializes Packages and Packages' features
        /// </summary>
        private void InitPackages()
        {
            // load packages info in XML
            BundleInfo packageinfoXml = BundleInfoLoader.Load();

            // Every package starts selected; DetectPackageComplete later changes the selection and
            // lock state of packages already present or absent.
            PackagesList = new List<PackageItemViewModel>();
            foreach (PackageInfo packageinfo in packageinfoXml.Packages)
            {
                // Architecture filter: on a 64-bit OS, ids containing "x86" are skipped and "x64"
                // ids are kept; on a 32-bit OS, "x64" ids are skipped; ids with neither marker are
                // always kept.
                if (!packageinfo.Id.Contains("x64") || Environment.Is64BitOperatingSystem)
                {
                    if (!packageinfo.Id.Contains("x86") || !Environment.Is64BitOperatingSystem)
                    {
                        PackageItemViewModel packageItemVM = new PackageItemViewModel()
                        {
                            Description = packageinfo.Description,
                            DisplayName = packageinfo.DisplayName,
                            IsSelected = true,
                            PackageId = packageinfo.Id,
                            FeaturesList = new List<FeatureItemViewModel>()
                        };

                        PackagesList.Add(packageItemVM);
                    }
                }
            }

            // Each feature attaches to its package by exact, case-sensitive id; with duplicate
            // package ids the first entry wins.
            foreach (FeatureInfo feature in packageinfoXml.PackageFeatures)
            {
                FeatureItemViewModel featureItemVM = new FeatureItemViewModel(feature.FeatureId, feature.Title, feature.Description, feature.Size)
                {
                    IsSelected = true
                };
                var package = PackagesList.FirstOrDefault(e => e.PackageId == feature.PackageId);
                // Features whose package is unknown or was removed by the architecture filter are
                // traced and dropped.
                if (package == null)
                {
                    Trace.WriteLine("PackageFeatures PACKAGE NOT FOUND for feature " + feature.Title + " / " + feature.Description);
                    continue;
                }
                package.FeaturesList.Add(featureItemVM);
            }
        }

        /// <summary>
        /// Only traces the update the engine found; no update is planned here.
        /// </summary>
        void Bootstrapper_DetectUpdate(object sender, DetectUpdateEventArgs e)
        {
            Trace.WriteLine(String.Format("Bootstrapper_DetectUpdate  Title {0}  Version {1}  ++++++++++++++++++++", e.Title, e.Version));
        }

        /// <summary>
        /// Runs on the engine thread, so the page logic is queued on the dispatcher and this
        /// handler returns at once.
        /// </summary>
        void Bootstrapper_DetectComplete(object sender, DetectCompleteEventArgs e)
        {
            // A detected downgrade shows only the dialog; no page sequence is built on this path.
            if (newerVersionAlreadyInstalled)
            {
                Bootstrapper.Engine.Log(LogLevel.Standard, "Downgrade process...");
				
				WixBootstrapper.BootstrapperDispatcher.BeginInvoke((Action)(() =>
				{
					ShowDowngradeCancelMessageDialog();
				}));
            }
            else
            {
                WixBootstrapper.BootstrapperDispatcher.BeginInvoke((Action)(() =>
                {
                    InstallationMode = InstallationMode.Install;
                    // Builds a new controller and shows the first page; the branches below may
                    // then jump to another page.
                    InitializePageSequence();
					
					// Quiet mode always plans an uninstall, whether or not the bundle is
					// installed, and goes straight to the wait page without asking anything.
					if (Bootstrapper.IsQuietMode)
					{
						InstallationMode = InstallationMode.Uninstall;
						FinishInformation = "Uninstallation finished successfully";
						PlanAction(LaunchAction.Uninstall);
						SetCurrentPage(Pages.WaitPage);
						BurnInstallationState = BurnInstallationState.NotPresent;
					}
					else
					{
						// Interactive runs with the bundle installed go to the uninstall page;
						// otherwise the first page set above stays on screen.
						if (IsUninstalling)
						{
							InstallationMode = InstallationMode.Uninstall;
							SetCurrentPage(Pages.UninstallPage);
						}
						else if (IsUpgrading)
						{
							InstallationMode = InstallationMode.Upgrade;
							FeaturesInformation = "Select Packages to upgrade";
							SetCurrentPage(Pages.FeaturesPage);
						}
					}
                }
                ));
            }
        }

        /// <summary>
        /// Replaces any controller that SetCurrentPage created earlier on demand.
        /// </summary>
        private void InitializePageSequence()
        {
            PageController = new PageUiController(this);
            PageController.SetFirstPage();
        }

        //
        // Bootstrapper events
        //

        private void Bootstrapper_DetectBegin(object sender, DetectBeginEventArgs e)
        {
            // e.Installed reports whether this bundle is already registered; IsUninstalling is
            // derived from this value.
            BurnInstallationState = e.Installed ? BurnInstallationState.Present : BurnInstallationState.NotPresent;

            try
            {
                // if a bundle with same UpgradeCode is installed, important API bundle's checks won't work, so its necessary to create an internal variable for it
                var WixBundleAlreadyInst = Bootstrapper.Engine.FormatString(Bootstrapper.Engine.StringVariables["WixBundleInstalled"]);

                // The check below is a substring test: "1" sets the flag, while "0" or an empty
                // value leaves it false.
                bool bundleIsInstalled = false;

                if (WixBundleAlreadyInst.Contains("1"))
                    bundleIsInstalled = true;

                bundleAlreadyInstalled = bundleIsInstalled;

                WixBundleName = Bootstrapper.Engine.FormatString(Bootstrapper.Engine.StringVariables["WixBundleName"]);

                // FormatString expands any variable references inside the value before it is
                // stored.
                var version = Bootstrapper.Engine.FormatString(Bootstrapper.Engine.StringVariables["WixBundleVersion"]);
                // An empty version keeps the previous value, so VersionInformation stays empty
                // when the bundle has no version.
                if (!String.IsNullOrEmpty(version))
                    InstallBundleVersion = version;

                WixBundleLogPath = Bootstrapper.Engine.FormatString(Bootstrapper.Engine.StringVariables["WixBundleLog"]);
                // The flag is only ever set to true here, never cleared.
                if ((WixBundleLogPath != null) && File.Exists(WixBundleLogPath))
                    HaveLogFile = true;

                // Only for a bundle that is not installed: the expected cache location of this
                // bundle's executable is composed and stored in UNINSTALLER_PATH, so later engine
                // strings can refer to it.
                if (!bundleIsInstalled)
                {
                    SystemProgramData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

                    BootstrapperName = Bootstrapper.Engine.FormatString(Bootstrapper.Engine.StringVariables["BootstrapperName"]);
                    // The extension is appended here, so "Setup" becomes "Setup.exe".
                    BootstrapperName = $"{BootstrapperName}.exe";

                    WixBundleOriginalSource = Bootstrapper.Engine.FormatString(Bootstrapper.Engine.StringVariables["WixBundleOriginalSource"]);
                    ExeBundleName = Path.GetFileName(WixBundleOriginalSource);

                    WixBundleProviderKey = Bootstrapper.Engine.FormatString(Bootstrapper.Engine.StringVariables["WixBundleProviderKey"]);

                    // For provider key "{k}" and name "Setup.exe" this gives
                    // "<CommonApplicationData>\Package Cache\{k}\Setup.exe".
                    BundleCachePath = $"{SystemProgramData}\\Package Cache\\{WixBundleProviderKey}\\{BootstrapperName}";
                    Bootstrapper.Engine.StringVariables["UNINSTALLER_PATH"] = BundleCachePath;
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading variables is shown and traced; fields not yet assigned
                // keep their earlier values, and detection continues.
                System.Windows.MessageBox.Show(ex.Message ?? "");
                Trace.WriteLine("Bootstrapper_DetectBegin EXCEPTION: " + ex.Message);
            }
        }

        /// <summary>
        /// Called once per package after detection; the result drives both the checkbox state and,
        /// through detectedPackageStates, the plan requests.
        /// </summary>
        private void Bootstrapper_DetectPackageComplete(object sender, DetectPackageCompleteEventArgs e)
        {
            // During uninstall, labels and selections are left untouched and no state is recorded.
            if (IsUninstalling)
            {
                return;
            }
            // Packages that are not in PackagesList, such as those removed by the architecture
            // filter, are only logged below.
            PackageItemViewModel packItemVM = PackagesList.FirstOrDefault(x => x.PackageId == e.PackageId);
            if (packItemVM != null)
            {
                detectedPackageStates[e.PackageId] = e.State;
                // An installed package is deselected, so PlanPackageBegin requests None for it,
                // unless it is one of the services packages, which stay selected and locked.
                if (e.State == PackageState.Present)
                {
                    if (
                        (String.Equals(e.PackageId, "ServicesInstaller", StringComparison.OrdinalIgnoreCase))
                        || (String.Equals(e.PackageId, "ServicesInstallerPRO", StringComparison.OrdinalIgnoreCase))
                    )
                    {
                        packItemVM.IsSelected = true;
                        packItemVM.IsCheckable = false;
                    }
                    else
                    {
                        packItemVM.IsSelected = false;
                    }
                    // The suffix is appended on each call, so "Tools" becomes "Tools - Installed".
                    packItemVM.DisplayName += " - Installed";
                }
                else if (e.State == PackageState.Absent)
                {
                    // An absent package stays selected, as set in InitPackages, but cannot be
                    // unchecked, so it is always installed.
                    packItemVM.IsCheckable = false;
                }
            }

            // Logged for every package, including those with no list entry.
            Bootstrapper.Engine.Log(LogLevel.Standard, "Package ID: " + e.PackageId + " | Package State: " + e.State.ToString());
        }

        private void Bootstrapper_DetectPackageBegin(object sender, DetectPackageBeginEventArgs e)
        {
        }

        private void Bootstrapper_DetectCompatiblePackage(object sender, DetectCompatiblePackageEventArgs e)
        {
        }

        /// <summary>
        /// Only a downgrade changes state; major and minor upgrades are traced and nothing more.
        /// </summary>
        private void Bootstrapper_DetectRelatedBundle(object sender, DetectRelatedBundleEventArgs e)
        {
            // if another version of product is already installed, just cancel installation, because downgrade is not allowed
            if (e.Operation == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.RelatedOperation.Downgrade)
            {
                Bootstrapper.Engine.Log(LogLevel.Error, "newer version of product is already installed");

                // DetectComplete reads this flag after detection ends to decide between the
                // downgrade dialog and the wizard.
                newerVersionAlreadyInstalled = true;

                NewerInstalledBundleVersion = e.Version.ToString();

                Trace.WriteLine("---------------------------------------");
                Trace.WriteLine(string.Format("Bootstrapper_DetectRelatedBundle Newer version of product is already installed : Version {0} Product Code {1}", e.Version, e.ProductCode));
                Trace.WriteLine("---------------------------------------");
            }

            // handle upgrades and minor upgrades
            if ((e.Operation == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.RelatedOperation.MajorUpgrade) || (e.Operation == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.RelatedOperation.MinorUpdate))
            {
                Trace.WriteLine("---------------------------------------");
                Trace.WriteLine(string.Format("Bootstrapper_DetectRelatedBundle ADD TO UPGRADE Version {0} Product Code {1}", e.Version, e.ProductCode));
                Trace.WriteLine("---------------------------------------");
            }
        }
		
		/// <summary>
		/// For a major upgrade, Windows Installer is queried through ProductInstallation for the
		/// old product, and each of its features is logged as present when installed locally,
		/// otherwise absent.
		/// </summary>
		private void Bootstrapper_DetectRelatedMsiPackage(object sender, DetectRelatedMsiPackageEventArgs e)
		{
			string productCode = e.ProductCode;
			RelatedOperation operation = e.Operation;
			string packageId = e.PackageId;
			Version version = e.Version;
			
			Bootstrapper.Engine.Log(LogLevel.Standard, $"Detected existing related package {packageId} (product: {productCode}) at version {version}, which will be {operation}");

			if (operation == RelatedOperation.MajorUpgrade)
			{
				
				ProductInstallation productInstallation = new ProductInstallation(productCode);
				
				// A product code that is not installed ends the handler after one log line.
				if (!productInstallation.IsInstalled)
				{
					Bootstrapper.Engine.Log(LogLevel.Standard, "Migrating Package " + packageId + ", which is not installed, so marking it and it's features as Absent");
					return;
				}
				
				Bootstrapper.Engine.Log(LogLevel.Standard, "Migrating features for MajorUpgrade of Package " + packageId);
				foreach(FeatureInstallation productFeature in productInstallation.Features)
				{
					if (productFeature.State == InstallState.Local)
					{
						Bootstrapper.Engine.Log(LogLevel.Standard, "Migrating feature " + productFeature.FeatureName + " of Package " + packageId + " - marking as Present");
					}
					else
					{
						Bootstrapper.Engine.Log(LogLevel.Standard, "Migrating feature " + productFeature.FeatureName + " of Package " + packageId + " - marking as Absent");
					}
				}
			}
		}

        private void Bootstrapper_PlanBegin(object sender, PlanBeginEventArgs e)
        {
            Trace.WriteLine(String.Format("Bootstrapper_PlanBegin  PackageCount {0}  ++++++++++++++++++++", e.PackageCount));
        }

        /// <summary>
        /// Planning and applying are chained here, so PlanAction is the only call needed to start
        /// the whole install, repair or uninstall.
        /// </summary>
        private void Bootstrapper_PlanComplete(object sender, PlanCompleteEventArgs e)
        {
            Bootstrapper.Engine.Apply(Hwnd);
            Trace.WriteLine("Bootstrapper_PlanComplete Apply ACTION ACTION !!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
        }

        /// <summary>
        /// Sets the engine request for each package from the user's choices and the recorded
        /// detection results.
        /// </summary>
        private void Bootstrapper_PlanPackageBegin(object sender, PlanPackageBeginEventArgs e)
        {
            var pack = PackagesList.FirstOrDefault(x => x.PackageId == e.PackageId);
            Trace.WriteLine(String.Format("Bootstrapper_PlanPackageBegin  PackageId {0} / State = {1} ++++++++++++++++++++", e.PackageId, e.State));

            // During uninstall, the engine's default request is kept for every package.
            if (IsUninstalling)
                return;
            // The services packages are always planned, whatever the checkbox says: Repair when
            // they were detected in any installed or cached state, and Present when absent or
            // never recorded.
            if (String.Equals(e.PackageId, "ServicesInstaller", StringComparison.OrdinalIgnoreCase) || String.Equals(e.PackageId, "ServicesInstallerPRO", StringComparison.OrdinalIgnoreCase))
            {
                if (detectedPackageStates.TryGetValue(e.PackageId, out var detectedState))
                {
                    if (detectedState == PackageState.Present || detectedState == PackageState.Cached || detectedState == PackageState.Superseded || detectedState == PackageState.Obsolete)
                    {
                        e.State = RequestState.Repair;
                    }
                    else
                    {
                        e.State = RequestState.Present;
                    }
                }
                else
                {
                    e.State = RequestState.Present;
                }
            }
            else
            {
                // Any other package is skipped when unselected or unknown; a selected package
                // keeps the engine's default request.
                if (pack == null || !pack.IsSelected)
                {
                    e.State = RequestState.None;
                }
            }
        }

        private void Bootstrapper_PlanMsiFeature(object sender, PlanMsiFeatureEventArgs e)
        {
            // During uninstall the engine's default request for each feature is kept.
            if (IsUninstalling)
                return;
            // Looks up the feature under its own package; a missing package or feature yields
            // null, and the engine's default request is then kept.
            var feature = PackagesList.FirstOrDefault(x => x.PackageId == e.PackageId)?.FeaturesList.FirstOrDefault(x => x.FeatureId == e.FeatureId);
            // Selected features install locally and unselected ones are requested absent.
            if (feature != null)
                e.State = feature.IsSelected ? FeatureState.Local : FeatureState.Absent;
        }

        private void Bootstrapper_PlanPackageComplete(object sender, PlanPackageCompleteEventArgs e)
        {
            Trace.WriteLine(String.Format("Bootstrapper_PlanPackageComplete  PackageId {0} / State = {1} Requested = {2} ++++++++++++++++++++", e.PackageId, e.State, e.Requested));
        }

        /// <summary>
        /// The log line is written for every related bundle, but the state changes only when the
        /// bundle id equals an entry in bundlesToUpgrade exactly.
        /// </summary>
        private void Bootstrapper_PlanRelatedBundle(object sender, PlanRelatedBundleEventArgs e)
        {
            Bootstrapper.Engine.Log(LogLevel.Standard, "Setting Bundle to Absent for processing upgrade: " + e.BundleId);
            foreach (string productCode in bundlesToUpgrade)
            {
                string msg = "check for upgrade: product code: " + productCode + ", bundleId = " + e.BundleId;

                Bootstrapper.Engine.Log(LogLevel.Standard, msg);
                Trace.WriteLine("Bootstrapper_PlanRelatedBundle --> " + msg);

                if (string.CompareOrdinal(productCode, e.BundleId) == 0)
                {
                    Bootstrapper.Engine.Log(LogLevel.Standard, "setting bundle to Absent");
                    e.State = RequestState.Absent;
                    Trace.WriteLine(String.Format("Bootstrapper_PlanRelatedBundle  setting bundle to Absent BundleId {0} / State = {1} ++++++++++++++++++++", e.BundleId, e.State));
                }
            }
        }

        /// <summary>
        /// Trace only.
        /// </summary>
        private void Bootstrapper_ApplyPhaseCount(object sender, ApplyPhaseCountArgs e)
        {
            Trace.WriteLine(String.Format("Bootstrapper_ApplyPhaseCount PhaseCount  {0} ++++++++++++++++++++", e.PhaseCount));
        }

        private void Bootstrapper_Progress(object sender, ProgressEventArgs e)
        {
            // Cancels, and rolls back, the apply once the user has confirmed the cancel.
            if (IsCancelled)
                e.Result = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result.Cancel;
        }

        private void Bootstrapper_ApplyBegin(object sender, ApplyBeginEventArgs e)
        {
            Trace.WriteLine("Bootstrapper_ApplyBegin ****************************************************");
        }

        /// <summary>
        /// Runs on the engine thread; page changes are queued on the dispatcher, and the lock on
        /// this instance keeps result handling from running at the same time as any other code that
        /// locks it.
        /// </summary>
        private void Bootstrapper_ApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            Trace.WriteLine("Bootstrapper_ApplyComplete !!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
            // Blocks the engine thread for two seconds before the result is handled.
            System.Threading.Thread.Sleep(2000);
            // lockTaken tells the finally block whether Monitor.Enter actually acquired the lock,
            // so Exit is called only when it did.
            bool lockTaken = false;
            // The upgrade text is set before the result is checked, so it also applies to the
            // finish page on success.
            if (InstallationMode == InstallationMode.Upgrade)
            {
                FinishInformation = "Upgrade finished successfully";
            }
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                // Stored before the branch, so the status is recorded on both the error and the
                // success paths.
                FinalResult = e.Status;
                // An earlier Error event or a cancel takes priority over e.Status, so the error
                // page is shown even when the engine reports success; with the window in use, a
                // failed status leads there too.
                if (InstallationResult == InstallationResult.Error || InstallationResult == InstallationResult.Canceled || (e.Status < 0 && !Bootstrapper.IsQuietMode))
                {
                    WixBootstrapper.BootstrapperDispatcher.BeginInvoke((Action)(() =>
                    {
                        SetCurrentPage(Pages.FinishErrorPage);
                    }));
                    return;
                }

                // A quiet run that succeeded closes the window without a finish page;
                // RestartRequired then stays false, so Shutdown does not ask for a restart.
                if (Bootstrapper.IsQuietMode)
                {
                    WixBootstrapper.BootstrapperDispatcher.BeginInvoke((Action)(() =>
                    {
                        InstallerRootView.Close();
                    }));
                }
                else
                {
                    // Example: e.Restart equal to RestartRequired gives SuccessRestartRequired and
                    // sets the flag that the Shutdown handler reads.
                    RestartRequired = e.Restart == ApplyRestart.RestartRequired;
                    InstallationResult = RestartRequired ? InstallationResult.SuccessRestartRequired : InstallationResult.Success;

                    WixBootstrapper.BootstrapperDispatcher.BeginInvoke((Action)(() =>
                    {
                        SetCurrentPage(Pages.FinishPage);
                    }));
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }

            }
        }

        /// <summary>
        /// The engine raises this when a payload is missing locally and asks how to get it.
        /// </summary>
        private void Bootstrapper_ResolveSource(object sender, ResolveSourceEventArgs e)
        {
            // this event allows controlled download of Burn packages; this example
            // illustrates how to check for Internet availability before letting
            // Burn download packages directly from their Payload source URI
            Bootstrapper.Engine.Log(LogLevel.Standard, "ResolveSource Event: " + e.DownloadSource);
            // The "http" substring test also matches https sources; any other source, or an http
            // source with a connection available, is allowed to download.
            if (e.DownloadSource.Contains("http") && !InternetConnectionValidator.IsInternetConnectionAvailable(Bootstrapper.Engine))
            {
                // The engine reads e.Result when this handler returns, so the cancel is set here;
                // the dialog is queued on the dispatcher and not awaited. ApplyComplete then shows
                // the error page.
                e.Result = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result.Cancel;
                // Setting IsCancelled also makes later Progress callbacks cancel, and Canceled
                // routes ApplyComplete to the error page.
                IsCancelled = true;
                InstallationResult = InstallationResult.Canceled;
                try
                {
                    // The catch below sees only failures to queue the call; exceptions inside the
                    // async lambda do not reach it.
                    WixBootstrapper.BootstrapperDispatcher.BeginInvoke((Action)(async () =>
                    {
                        Bootstrapper.Engine.Log(LogLevel.Error, Resources.NoInternetConnectionAvailable);
                        await ShowMessageAsync(Resources.Error, Resources.NoInternetConnectionAvailable, MessageDialogStyle.Affirmative);
                    }));
                }
                catch
                {
					System.Windows.MessageBox.Show("AAA");
                }
            }
            else
            {
                // Download tells the engine to fetch the payload from its source itself.
                e.Result = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result.Download;
            }
        }

        /// <summary>
        /// Records the failure for ApplyComplete, which then shows the error page; e.Result is left
        /// as the engine set it.
        /// </summary>
        private void Bootstrapper_Error(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs e)
        {
            Trace.WriteLine("Bootstrapper_ApplyError !!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
            // A null argument leaves InstallationResult unchanged.
            if (e != null)
            {
                InstallationResult = InstallationResult.Error;
                ErrorMessage = e.ErrorMessage;
            }
        }

        /// <summary>
        /// Starts planning for the given action; the plan handlers then build the requests and
        /// PlanComplete starts Apply.
        /// </summary>
        public void PlanAction(LaunchAction action)
        {
            Bootstrapper.Engine.Plan(action);
            Trace.WriteLine("PlanAction ||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||");
        }

        /// <summary>
        /// Shows the downgrade error and closes the window when the user confirms; it is called
        /// from code already running on the dispatcher.
        /// </summary>
        private async void ShowDowngradeCancelMessageDialog()
        {
            // The version is replaced with an empty string so String.Format still fills the slot.
            if (NewerInstalledBundleVersion == null)
                NewerInstalledBundleVersion = string.Empty;

			string message;
			try
			{
				// The async lambda is cast to Action, so awaiting the queued operation finishes
				// when the lambda reaches its first await, not when the dialog closes.
				await WixBootstrapper.BootstrapperDispatcher.BeginInvoke((Action)(async () =>
				{
					message = String.Format(Resources.ANewerVersionIsInstalled, NewerInstalledBundleVersion);
					Bootstrapper.Engine.Log(LogLevel.Error, message);
					// IsCancelled is set before Close, so any apply still running gets Cancel from
					// Progress.
					if (await ShowMessageAsync(Resources.Error, message, MessageDialogStyle.Affirmative) == MessageDialogResult.Affirmative)
					{
						IsCancelled = true;
						InstallerRootView.Close();
					}
				}));
			}
			catch
			{
				System.Windows.MessageBox.Show("BBB");
			}
		}

		public void RequestCancel(bool showMessage)
		{
			// With showMessage false nothing happens; otherwise the confirmation is queued on the
			// dispatcher and its answer is not awaited here.
			if (showMessage)
			{
				try
				{
					WixBootstrapper.BootstrapperDispatcher.BeginInvoke((Action)(async () =>
					{
						await ShowMessageAsync(Resources.Question, Resources.AreYouSureYouWantToCancelInstallation, MessageDialogStyle.AffirmativeAndNegative);
					}));
				}
				catch
				{
					System.Windows.MessageBox.Show("CCC");
				}
			}
		}

		/// <summary>
		/// Sets the current page of the wizard
		/// </summary>
		/// <param name="page">value to be set</param>
		public void SetCurrentPage(Pages page)
        {
            // Creating the controller on demand lets ApplyComplete and the commands set a page
            // even when DetectComplete has not built the sequence.
            if (PageController == null)
                PageController = new PageUiController(this);

            PageController.SetPage(page);
        }

        /// <summary>
        /// Requires PageController to exist; before a page has been set this throws
        /// NullReferenceException.
        /// </summary>
        public void SetNextPage()
        {
            PageController.SetPage(PageController.NextPage);
        }

        /// <summary>
        /// A new command object is built on every get, and it can always execute.
        /// </summary>
        public ICommand RepairCommand
        {
            get
            {
                return new BaseCommand(
                (o) =>
                {
                    // The finish text is set before planning, so the finish page shows the repair
                    // message once ApplyComplete reaches it.
                    FinishInformation = Resources.RepairFinishedSuccessfully;
                    PlanAction(LaunchAction.Repair);
                    SetCurrentPage(Pages.WaitPage);
                    BurnInstallationState = BurnInstallationState.NotPresent;
                }, (o) => { return true; });
            }
        }

        /// <summary>
        /// Same flow as Repair, with the uninstall action and the uninstall finish text.
        /// </summary>
        public ICommand UninstallCommand
        {
            get
            {
                return new BaseCommand(
                (o) =>
                {
                    FinishInformation = Resources.UninstallFinishedSuccessfully;
                    PlanAction(LaunchAction.Uninstall);
                    SetCurrentPage(Pages.WaitPage);
                    BurnInstallationState = BurnInstallationState.NotPresent;
                }, (o) => { return true; });
            }
        }

        /// <summary>
        /// Cancelling from the uninstall page behaves the same as cancelling the install.
        /// </summary>
        public ICommand CancelUninstallCommand => CancelCommand;

        public ICommand CancelCommand
        {
            get
            {
                return new BaseCommand(
                async (o) =>
                {
                    // Set before the dialog opens, so it stays true even when the user answers No.
                    InstallCancelled = true;
					try
					{
						// The question is queued on the dispatcher; the outer await ends at the
						// lambda's first await, not when the user answers.
						await WixBootstrapper.BootstrapperDispatcher.BeginInvoke((Action)(async () =>
						{
                            try
							{
                                var messageDialogOption = await ShowMessageAsync(Resources.Question,Resources.AreYouSureYouWantToCancelInstallation, MessageDialogStyle.AffirmativeAndNegative);

                                // Only Yes cancels: IsCancelled makes the next Progress callback
                                // return Cancel, and the window then closes.
                                if (messageDialogOption == MessageDialogResult.Affirmative)
                                {
                                    IsCancelled = true;
                                    InstallerRootView.Close();

                                }
                            }
							catch (Exception ex)
							{
                                // If the dialog itself fails, the error is logged and the window
                                // closes without setting IsCancelled.
                                Bootstrapper.Engine.Log(LogLevel.Error, "CancelCommand 1(): " + ex.Message);
                                InstallerRootView.Close();
							}
						}));
					}
					catch
					{
						System.Windows.MessageBox.Show("AAA");
					}
				}, (o) => { return true; });
            }
        }

        /// <summary>
        /// Opens a copy of the engine log with the program associated with .log files; any failure
        /// is logged to the engine and not shown.
        /// </summary>
        public ICommand ShowLogCommand
        {
            get
            {
                return new BaseCommand(
                (o) =>
                {
                    try
                    {
                        if (!HaveLogFile)
                            return;
                        // A fixed name in the temp folder, so each use overwrites the previous
                        // copy.
                        string tempWixPath = Path.GetTempPath() + "wixTmpLog.log";
                        File.Copy(WixBundleLogPath, tempWixPath, true);
                        System.Diagnostics.Process.Start(tempWixPath);
                    }
                    catch (Exception ex)
                    {
                        Bootstrapper.Engine.Log(LogLevel.Error, "ShowLogCommand(): " + ex.Message);
                    }
                }, (o) => { return true; });
            }
        }

        /// <summary>
        /// The message properties below back the in-window dialog that ShowMessageAsync drives; the
        /// initial texts are placeholders until a dialog is shown.
        /// </summary>
        public String MessageTitle { get { return _MessageTitle; } set { _MessageTitle = value; NotifyOfPropertyChange(() => MessageTitle); } }
        private String _MessageTitle = "MessageTitle";

        public String MessageBody { get { return _MessageBody; } set { _MessageBody = value; NotifyOfPropertyChange(() => MessageBody); } }

        private String _MessageBody = "MessageBody";

        public String AffirmativeString { get { return _AffirmativeString; } set { _AffirmativeString = value; NotifyOfPropertyChange(() => AffirmativeString); } }

        private String _AffirmativeString;

        public String NegativeString { get { return _NegativeString; } set { _NegativeString = value; NotifyOfPropertyChange(() => NegativeString); } }

        private String _NegativeString;

        /// <summary>
        /// Whatever closes the dialog must set this before setting ShowMessage to false, or the
        /// polling loop can return the previous answer.
        /// </summary>
        public MessageDialogResult MessageBoxResult { get { return _MessageBoxResult; } set { _MessageBoxResult = value; NotifyOfPropertyChange(() => MessageBoxResult); } }

        private MessageDialogResult _MessageBoxResult;

        /// <summary>
        /// True while the dialog is on screen; setting it to false is what ends the wait in
        /// ShowMessageAsync.
        /// </summary>
        public bool ShowMessage { get { return _ShowMessage; } set { _ShowMessage = value; NotifyOfPropertyChange(() => ShowMessage); } }

        private bool _ShowMessage;

        /// <summary>
        /// Sets the dialog texts and buttons, raises ShowMessage, then waits until ShowMessage
        /// becomes false and returns MessageBoxResult.
        /// </summary>
        public async Task<MessageDialogResult> ShowMessageAsync(string title, string message, MessageDialogStyle style)
        {
            // The body runs on a thread-pool thread, so these property changes and their
            // notifications are raised off the UI thread.
            return await Task.Run(async () =>
            {
                MessageTitle = title;
                MessageBody = message;

                ShowMessage = true;
                // Affirmative shows a single OK button with no negative text; the auxiliary styles
                // get only Yes and No here, and any other style keeps the previous button texts.
                switch (style)
                {
                    case MessageDialogStyle.Affirmative:
                        AffirmativeString = Resources.OK;
                        NegativeString = null;
                        break;
                    case MessageDialogStyle.AffirmativeAndNegative:
                        AffirmativeString = Resources.Yes;
                        NegativeString = Resources.No;
                        break;
                    case MessageDialogStyle.AffirmativeAndNegativeAndSingleAuxiliary:
                        AffirmativeString = Resources.Yes;
                        NegativeString = Resources.No;
                        break;
                    case MessageDialogStyle.AffirmativeAndNegativeAndDoubleAuxiliary:
                        AffirmativeString = Resources.Yes;
                        NegativeString = Resources.No;
                        break;
                    default:
                        break;
                }
                // Polls every 100 ms, so a dialog closed at 350 ms is noticed on the fourth check,
                // about 400 ms after it opened.
                while (ShowMessage == true)
                {
                    await Task.Delay(100);
                }
                // MessageBoxResult is not reset when a dialog opens, so the answer is whatever was
                // last stored when ShowMessage became false.
                return MessageBoxResult;
            });
        }
    }
}
