/*
 * Checks the shipped Configuration.xml in two ways. First, the install UI sequence is read as raw
 * XML through ConfigurationLoader's namespace-prefixed XPath. Second, the whole file is
 * deserialized with XmlSerializer into the Configuration classes that the loader uses.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Wix.Jallavex.Setup.UI.Classes.Configuration;
using Xunit;

namespace Wix.Jallavex.Setup.UI.Tests
{
    public class ConfigurationFileTests
    {
        [Fact]
        public void InstallSequenceListsThePagesInWizardOrder()
        {
            var sequence = ConfigurationLoader.GetConfigurationNode("/ns:BootstrapperConfig/ns:Sequences/ns:InstallUiSequence");

            // Only element children are compared, so comments or whitespace between the page
            // entries do not affect the order check.
            Assert.Equal(new[] { "WelcomePage", "FeaturesPage", "ConfigurationPage", "ProgressPage" },
                sequence.ChildNodes.OfType<XmlElement>().Select(e => e.Name));
        }

        [Fact]
        public void ShippedFileDeserializesAsTheLoaderReadsIt()
        {
            Configuration configuration;
            using (var reader = XmlReader.Create(Path.Combine(AppContext.BaseDirectory, "Configuration.xml")))
            {
                configuration = (Configuration)new XmlSerializer(typeof(Configuration)).Deserialize(reader);
            }

            Assert.Equal("InstallFolder", configuration.Ui.Pages.Welcome.InstallDirVariable);
            var group = Assert.Single(configuration.Ui.Pages.ConfigurationPage.ConfigurationDetails);
            // PackageIds is a single string. Here it holds one id; the wizard tests put
            // comma-joined ids in the same field.
            Assert.Equal(("Services", "ServicesInstaller"), (group.Caption, group.PackageIds));
            var variable = Assert.Single(group.WixVariables);
            Assert.Equal(("Data folder", "ServicesDataFolder"), (variable.Caption, variable.Name));
        }
    }
}
