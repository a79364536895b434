/*
 * Describes one package for XML serialization, with identifier, display name and description read
 * from attributes.
 */
using System.Xml.Serialization;

namespace Wix.Jallavex.Setup.UI.Classes
{
    /// <summary>
    /// Informtation about package
    /// </summary>
    public class PackageInfo
    {
        #region [================= Public Properties =================]

        /// <summary>
        /// The XML attribute is named Package, while the property is Id.
        /// </summary>
        [XmlAttribute("Package")]
        public string Id { get; set; }

        [XmlAttribute("DisplayName")]
        public string DisplayName { get; set; }

        [XmlAttribute("Description")]
        public string Description { get; set; }

        #endregion
    }
}
