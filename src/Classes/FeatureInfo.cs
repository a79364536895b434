/*
 * Describes one feature of a package for XML serialization, with every value, size included,
 * carried as an attribute string.
 */
using System.Xml.Serialization;

namespace Wix.Jallavex.Setup.UI.Classes
{
    /// <summary>
    /// Information about feature
    /// </summary>
    public class FeatureInfo
    {
        #region [================= Public Properties =================]

        [XmlAttribute("Package")]
        public string PackageId { get; set; }

        [XmlAttribute("Feature")]
        public string FeatureId { get; set; }

        /// <summary>
        /// Kept as text, so the size is not parsed into a number here.
        /// </summary>
        [XmlAttribute("Size")]
        public string Size { get; set; }

        [XmlAttribute("Title")]
        public string Title { get; set; }

        [XmlAttribute("Description")]
        public string Description { get; set; }

        #endregion
    }
}
