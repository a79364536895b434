/*
 * Checks that BundleInfoLoader reads package and feature entries from the data file. Each test
 * writes the file into the test run's base directory, where the loader looks beside the assembly,
 * and then loads it. Both tests write the same path, which works because xUnit runs a class's
 * tests one after another.
 */
using System;
using System.IO;
using Wix.Jallavex.Setup.UI.Classes;
using Xunit;

namespace Wix.Jallavex.Setup.UI.Tests
{
    public class BundleInfoLoaderTests
    {
        /// <summary>
        /// Wraps the given elements in a root element carrying the namespace that BundleInfo's
        /// XmlRoot declares. Without that namespace the serializer would reject the root element.
        /// </summary>
        private static BundleInfo LoadBundle(string elements)
        {
            File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "BootstrapperApplicationData.xml"),
                "<BootstrapperApplicationData xmlns=\"http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData\">" + elements + "</BootstrapperApplicationData>");
            return BundleInfoLoader.Load();
        }

        [Fact]
        public void ReadsPackagesAndFeaturesThatBurnWrote()
        {
            var bundle = LoadBundle(
                "<WixBundleProperties DisplayName=\"Jallavex Suite\" />" +
                "<WixPackageProperties Package=\"AppX64\" DisplayName=\"Jallavex App\" Description=\"The app\" Vital=\"yes\" />" +
                "<WixPackageProperties Package=\"ServicesInstaller\" DisplayName=\"Services\" />" +
                "<WixPackageFeatureInfo Package=\"AppX64\" Feature=\"Help\" Size=\"1024\" Title=\"Help files\" Description=\"Manuals\" Display=\"2\" />");

            // Packages keep document order, and the extra WixBundleProperties element does not
            // break loading.
            Assert.Equal(new[] { "AppX64", "ServicesInstaller" }, bundle.Packages.ConvertAll(p => p.Id));
            Assert.Equal("Jallavex App", bundle.Packages[0].DisplayName);
            Assert.Equal("The app", bundle.Packages[0].Description);
            var feature = Assert.Single(bundle.PackageFeatures);
            // Size comes back as the text "1024", not as a number.
            Assert.Equal(("AppX64", "Help", "1024", "Help files", "Manuals"), (feature.PackageId, feature.FeatureId, feature.Size, feature.Title, feature.Description));
        }

        [Fact]
        public void BundleWithoutFeaturesGivesEmptyList()
        {
            var bundle = LoadBundle("<WixPackageProperties Package=\"ServicesInstaller\" DisplayName=\"Services\" />");

            Assert.Single(bundle.Packages);
            // Empty, not null: the feature list exists even when no feature element was written.
            Assert.Empty(bundle.PackageFeatures);
        }
    }
}
