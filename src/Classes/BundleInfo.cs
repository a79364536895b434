/*
 * Reads the bundle's package and MSI feature entries from the XML data file that Burn places
 * beside the bootstrapper application. Load builds the file path from the executing assembly's
 * location, opens the file and deserializes it with XmlSerializer into BundleInfo. A missing or
 * malformed file surfaces as the exception from File.OpenRead or Deserialize.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Wix.Jallavex.Setup.UI.Classes
{
    /// <summary>
    /// Packages and MSI features of the bundle, as Burn writes them to
    /// BootstrapperApplicationData.xml.
    /// </summary>
    [XmlRoot("BootstrapperApplicationData", Namespace = "http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData", IsNullable = false)]
    public class BundleInfo
    {
        #region [================= Public Properties =================]

        /// <summary>
        /// Repeated root-level elements fill this list directly, with no wrapper element. Other
        /// root elements, such as WixBundleProperties, are skipped during deserialization.
        /// </summary>
        [XmlElement("WixPackageProperties")]
        public List<PackageInfo> Packages { get; set; }

        /// <summary>
        /// With no WixPackageFeatureInfo element the list comes back empty rather than null, as the
        /// loader test checks.
        /// </summary>
        [XmlElement("WixPackageFeatureInfo")]
        public List<FeatureInfo> PackageFeatures { get; set; }

        #endregion
    }

    internal static class BundleInfoLoader
    {
        #region [================= Public Methods =================]

        /// <summary>
        /// Burn writes the file beside the bootstrapper application's assembly.
        /// </summary>
        public static BundleInfo Load()
        {
            var bundleDataFileName = System.IO.Path.Combine(
                System.IO.Path.GetDirectoryName(
                    System.Reflection.Assembly.GetExecutingAssembly().Location),
                "BootstrapperApplicationData.xml");
            var bundleDataSerializer = new XmlSerializer(typeof(BundleInfo));
            using (var reader = System.IO.File.OpenRead(bundleDataFileName))
            {
                return (BundleInfo)bundleDataSerializer.Deserialize(reader);
            }
        }

        #endregion
    }
}
