/*
 * Drives RootViewModel's Burn callbacks without a window. A partly built root receives detect and
 * plan calls through IBootstrapperApplication. The tests check which packages and MSI features are
 * requested, that a confirmed cancel reaches the engine, and that the configuration page drops the
 * groups of unticked packages.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Wix.Jallavex.Setup.UI.Classes;
using Wix.Jallavex.Setup.UI.Classes.Configuration;
using Wix.Jallavex.Setup.UI.Enums;
using Wix.Jallavex.Setup.UI.ViewModels;
using Xunit;

namespace Wix.Jallavex.Setup.UI.Tests
{
    public class InstallWizardTests
    {
        /// <summary>
        /// RootViewModel's constructor needs WPF, so its fields are set here as it sets them, and
        /// Burn's callbacks go in through IBootstrapperApplication as the engine calls them.
        /// </summary>
        private static RootViewModel StartWizard(BurnInstallationState bundleState, params PackageItemViewModel[] packages)
        {
            var bootstrapper = new FakeEngine().CreateBootstrapper();
            // GetUninitializedObject runs no constructor and no field initializer, so each field
            // the callbacks read has to be set by hand below. The detected-state dictionary
            // ignores case.
            var root = (RootViewModel)RuntimeHelpers.GetUninitializedObject(typeof(RootViewModel));
            typeof(RootViewModel).GetField("detectedPackageStates", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(root, new Dictionary<string, PackageState>(System.StringComparer.OrdinalIgnoreCase));
            root.Bootstrapper = bootstrapper;
            root.BurnInstallationState = bundleState;
            typeof(RootViewModel).GetProperty("PackagesList").SetValue(root, new List<PackageItemViewModel>(packages));
            // Invoked only after Bootstrapper, the install state and PackagesList are in place.
            typeof(RootViewModel).GetMethod("InitEvents", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(root, null);
            return root;
        }

        private static PackageItemViewModel Package(string id, params FeatureItemViewModel[] features)
        {
            // Packages start ticked, with the id as display name, so a test can see detect change
            // the name.
            return new PackageItemViewModel { PackageId = id, DisplayName = id, IsSelected = true, FeaturesList = new List<FeatureItemViewModel>(features) };
        }

        [Fact]
        public void InstallPlansTheTickedPackagesAndFeatures()
        {
            var help = new FeatureItemViewModel("Help", "Help", "Manuals", "10") { IsSelected = true };
            var samples = new FeatureItemViewModel("Samples", "Samples", "Examples", "20") { IsSelected = true };
            var app = Package("App", help, samples);
            var tools = Package("Tools");
            var services = Package("ServicesInstaller");
            IBootstrapperApplication burn = StartWizard(BurnInstallationState.NotPresent, app, tools, services).Bootstrapper;

            // On a fresh install, the present Tools package is unticked and its name gains " -
            // Installed". ServicesInstaller stays ticked but cannot be unchecked, and neither can
            // the absent App.
            burn.OnDetectPackageComplete("App", 0, PackageState.Absent);
            burn.OnDetectPackageComplete("Tools", 0, PackageState.Present);
            burn.OnDetectPackageComplete("ServicesInstaller", 0, PackageState.Present);
            Assert.Equal((false, "Tools - Installed"), (tools.IsSelected, tools.DisplayName));
            Assert.Equal((true, false), (services.IsSelected, services.IsCheckable));
            Assert.False(app.IsCheckable);

            samples.IsSelected = false;
            services.IsSelected = false;
            // Each request starts at Present. App, still ticked, keeps Present and Tools gets
            // None. ServicesInstaller, unticked yet present, gets Repair. ServicesInstallerPRO,
            // outside PackagesList, keeps Present, and Other gets None.
            var states = new Dictionary<string, RequestState>();
            foreach (var id in new[] { "App", "Tools", "ServicesInstaller", "ServicesInstallerPRO", "Other" })
            {
                var state = RequestState.Present;
                burn.OnPlanPackageBegin(id, ref state);
                states[id] = state;
            }
            Assert.Equal(RequestState.Present, states["App"]);
            Assert.Equal(RequestState.None, states["Tools"]);
            Assert.Equal(RequestState.Repair, states["ServicesInstaller"]);
            Assert.Equal(RequestState.Present, states["ServicesInstallerPRO"]);
            Assert.Equal(RequestState.None, states["Other"]);

            // The ticked Help feature becomes Local and the unticked Samples feature becomes
            // Absent.
            var helpState = FeatureState.Unknown;
            var samplesState = FeatureState.Unknown;
            burn.OnPlanMsiFeature("App", "Help", ref helpState);
            burn.OnPlanMsiFeature("App", "Samples", ref samplesState);
            Assert.Equal((FeatureState.Local, FeatureState.Absent), (helpState, samplesState));
        }

        [Fact]
        public void UninstallKeepsTheEngineRequests()
        {
            var help = new FeatureItemViewModel("Help", "Help", "Manuals", "10");
            var app = Package("App", help);
            IBootstrapperApplication burn = StartWizard(BurnInstallationState.Present, app, Package("ServicesInstaller")).Bootstrapper;

            // With the bundle already present, detect leaves App's name and tick unchanged.
            // Planning then keeps the engine's Absent requests, even after App is unticked.
            burn.OnDetectPackageComplete("App", 0, PackageState.Present);
            Assert.Equal(("App", true), (app.DisplayName, app.IsSelected));

            app.IsSelected = false;
            var appState = RequestState.Absent;
            var servicesState = RequestState.Absent;
            var helpState = FeatureState.Absent;
            burn.OnPlanPackageBegin("App", ref appState);
            burn.OnPlanPackageBegin("ServicesInstaller", ref servicesState);
            burn.OnPlanMsiFeature("App", "Help", ref helpState);
            Assert.Equal((RequestState.Absent, RequestState.Absent, FeatureState.Absent), (appState, servicesState, helpState));
        }

        [Fact]
        public void ConfirmedCancelCancelsTheApply()
        {
            var root = StartWizard(BurnInstallationState.NotPresent);
            IBootstrapperApplication burn = root.Bootstrapper;

            // Until IsCancelled is set, progress does not answer Cancel. Afterwards it does, and
            // that answer tells Burn to stop the apply.
            Assert.NotEqual(Result.Cancel, burn.OnProgress(40, 20));
            root.IsCancelled = true;
            Assert.Equal(Result.Cancel, burn.OnProgress(50, 25));
        }

        [Fact]
        public void ConfigurationPageHidesTheGroupsOfUntickedPackages()
        {
            var root = StartWizard(BurnInstallationState.NotPresent, Package("App"), Package("Tools"));
            root.PackagesList[0].IsSelected = false;
            // Set because PageViewModelBase's constructor reads PageController.PreviousPage.
            typeof(RootViewModel).GetProperty("PageController").SetValue(root, new PageUiController(root));
            var pages = new ConfigurationPage { ConfigurationDetails = new List<ConfigurationInfo>() };
            // The four groups cover App alone, Tools alone, both as comma-joined ids, and no ids.
            // With App unticked, only Tools settings and the id-less General remain, so the shared
            // group is hidden as well.
            foreach (var (caption, packageIds) in new[] { ("App settings", "App"), ("Tools settings", "Tools"), ("Shared settings", "App,Tools"), ("General", null) })
            {
                // The name is the caption without spaces, e.g. "ToolsSettings". FakeEngine holds
                // none of these names, so every item reads as missing.
                var variable = new VariableInfo { Caption = "Folder", Name = caption.Replace(" ", "") };
                pages.ConfigurationDetails.Add(new ConfigurationInfo { Caption = caption, PackageIds = packageIds, WixVariables = new List<VariableInfo> { variable } });
            }
            typeof(RootViewModel).GetProperty("Configuration").SetValue(root, new Configuration { Ui = new ConfigurationUi { Pages = new ConfigurationUiPage { ConfigurationPage = pages } } });

            var page = new ConfigurationViewModel(root);

            Assert.Equal(new[] { "Tools settings", "General" }, page.ConfigurationGroups.ConvertAll(g => g.Name));
            Assert.Equal("Folder", Assert.Single(page.ConfigurationGroups[0].ConfigurationItems).Caption);
        }
    }
}
