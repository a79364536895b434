/*
 * An XML-serializable model of the bootstrapper configuration file, together with a static loader
 * that reads Configuration.xml from the folder of the executing assembly. Load deserializes the
 * whole file into a Configuration tree: culture, then UI pages holding feature, configuration and
 * install-folder entries. Other code uses a second route for XPath lookups:
 * GetConfigurationXmlDocument loads the same file once into a cached XmlDocument, and
 * GetConfigurationNode queries it with the prefix "ns" bound to the configuration namespace. The
 * two routes read the file separately and share no state.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Wix.Jallavex.Setup.UI.Classes.Configuration
{
    /// <summary>
    /// The root name and namespace must match the file exactly, or Deserialize throws and Load
    /// reports the error.
    /// </summary>
    [XmlRoot("BootstrapperConfig", Namespace = "http://bootstrapper.example/BootstrapperConfiguration.xsd", IsNullable = false)]
    public class Configuration
    {
        #region [=============== Public Properties ===============]

        [XmlElement("Culture")]
        public string Culture { get; set; }

        [XmlElement("UI")]
        public ConfigurationUi Ui { get; set; }
        #endregion
    }

    public sealed class ConfigurationFeaturesPage
    {
        /// <summary>
        /// XmlElement on a list maps each repeated Feature child straight into the list, with no
        /// wrapper element.
        /// </summary>
        [XmlElement("Feature")]
        public List<FeatureDetails> FeatureDetails { get; set; }
    }

    public class FeatureDetails
    {
        [XmlAttribute("MsiPackageId")]
        public string PackageId { get; set; }

        [XmlAttribute("WixVariable")]
        public string WixVariable { get; set; }
    }

    public class ConfigurationInfo
    {
        [XmlAttribute("Caption")]
        public string Caption { get; set; }

        [XmlAttribute("Description")]
        public string Description { get; set; }

        /// <summary>
        /// The attribute is kept as one unparsed string.
        /// </summary>
        [XmlAttribute("PackageIds")]
        public string PackageIds { get; set; }

        /// <summary>
        /// Each WixVariable child element becomes one VariableInfo.
        /// </summary>
        [XmlElement("WixVariable")]
        public List<VariableInfo> WixVariables { get; set; }
    }

    internal static class ConfigurationLoader
    {
        #region [================= Fields =================]

        /// <summary>
        /// The document is built on first request and then reused for every later lookup, so it is
        /// never reloaded.
        /// </summary>
        private static System.Xml.XmlDocument _doc;
        /// <summary>
        /// Built lazily from the cached document's name table, so XPath prefixes resolve against
        /// that document.
        /// </summary>
        private static System.Xml.XmlNamespaceManager _nsmgr;
        #endregion

        #region [================= Public Methods =================]

        /// <summary>
        /// Builds a new serializer and reads the file again on each call, without using the cached
        /// document. Any exception is caught, for example a missing file, malformed XML or a root
        /// mismatch. The error is then shown in a message box and null is returned, so callers must
        /// check for null.
        /// </summary>
        public static Configuration Load()
        {
            try
            {
                string configurationFileName = GetConfigurationPathFileName();
                var configSerializer = new System.Xml.Serialization.XmlSerializer(typeof(Configuration));
                // The stream is opened read-only, and the using block closes it once Deserialize
                // returns or throws.
                using (var reader = new System.IO.FileStream(configurationFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    var configReader = System.Xml.XmlReader.Create(reader);
                    return (Configuration)configSerializer.Deserialize(configReader);
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.MessageBox.Show("Could not load configuration.xml : " + ex.Message,
                    "Configuration load error",
                    System.Windows.MessageBoxButton.OK);
                return null;
            }
        }

        /// <summary>
        /// Unlike Load, this method catches nothing, so a load error reaches the caller.
        /// </summary>
        public static System.Xml.XmlDocument GetConfigurationXmlDocument()
        {
            if (_doc == null)
            {
                _doc = new System.Xml.XmlDocument();
                _doc.Load(GetConfigurationPathFileName());
            }
            return _doc;
        }

        /// <summary>
        /// Every element step in the XPath needs the "ns:" prefix, because the file's elements are
        /// in the configuration namespace. A path such as
        /// "/ns:BootstrapperConfig/ns:Sequences/ns:InstallUiSequence" returns that element, and a
        /// path that matches nothing returns null.
        /// </summary>
        public static System.Xml.XmlNode GetConfigurationNode(string xPathToNode)
        {
            if (_nsmgr == null)
            {
                // Going through GetConfigurationXmlDocument here also makes sure _doc is loaded
                // before the query below reads the field directly.
                _nsmgr = new System.Xml.XmlNamespaceManager(ConfigurationLoader.GetConfigurationXmlDocument().NameTable);
                _nsmgr.AddNamespace("ns", "http://bootstrapper.example/BootstrapperConfiguration.xsd");
            }
            return _doc.SelectSingleNode(xPathToNode, _nsmgr);
        }
        #endregion

        #region [================= Private Help Methods =================]

        /// <summary>
        /// The path is built from the directory of the executing assembly's file, not the working
        /// directory. With the assembly at C:\Setup\Ui.dll, the result is
        /// C:\Setup\Configuration.xml.
        /// </summary>
        private static string GetConfigurationPathFileName()
        {
            var configFile = "Configuration.xml";
            var configFileName = System.IO.Path.Combine(
                System.IO.Path.GetDirectoryName(
                    System.Reflection.Assembly.GetExecutingAssembly().Location),
                configFile);
            return configFileName;
        }
        #endregion
    }

    public class ConfigurationPage
    {
        [XmlElement("Configuration")]
        public List<ConfigurationInfo> ConfigurationDetails { get; set; }
    }

    public class ConfigurationUi
    {
        [XmlElement("Culture")]
        public string Culture { get; set; }

        [XmlElement("Pages")]
        public ConfigurationUiPage Pages { get; set; }
    }

    public class ConfigurationUiPage
    {
        [XmlElement("WelcomePage")]
        public ConfigurationWelcomePage Welcome { get; set; }

        [XmlElement("FeaturesPage")]
        public ConfigurationFeaturesPage FeaturePage { get; set; }

        [XmlElement("ConfigurationPage")]
        public ConfigurationPage ConfigurationPage { get; set; }

    }

    public class ConfigurationWelcomePage
    {
        [XmlElement("InstallDirVariable")]
        public string InstallDirVariable { get; set; }
    }

    public class VariableInfo
    {
        #region [================= Public Properties =================]

        [XmlAttribute("Caption")]
        public string Caption { get; set; }

        [XmlAttribute("Name")]
        public string Name { get; set; }

        #endregion
    }
}
