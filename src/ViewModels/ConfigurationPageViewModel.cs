/*
 * Builds the configuration page from the configured detail entries. Each entry becomes a group
 * unless one of the packages it names is present in the root's package list and deselected. Each
 * of the group's bundle variables becomes an item whose value is read from the bundle engine and
 * written back to it. Items share nothing but the bootstrapper they were given. If no group
 * survives the filter, the constructor asks the root to advance at once, so the page is skipped.
 */
using System.Collections.Generic;
using System.Linq;
using Wix.Jallavex.Setup.UI.Classes.Configuration;

namespace Wix.Jallavex.Setup.UI.ViewModels
{
    /// <summary>
    /// Container pairing a caption and description with the items shown under it; the list starts
    /// empty and the page constructor fills it.
    /// </summary>
    public class ConfigurationGroupViewModel
    {
        public ConfigurationGroupViewModel(string name, string description)
        {
            this.Description = description;
            this.Name = name;
            this.ConfigurationItems = new List<ConfigurationItemViewModel>();
        }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public List<ConfigurationItemViewModel> ConfigurationItems { get; private set; }
    }

    public class ConfigurationItemViewModel : ViewModelBase
    {
        /// <summary>
        /// Set after the first read of Value, so the bundle lookup, formatting and write-back
        /// happen at most once per item.
        /// </summary>
        private bool _isValueRetrieved;
        private string _value;

        public ConfigurationItemViewModel(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.BootstrapperApplication bootstrapper, string caption, string wixVariable)
            : base(bootstrapper)
        {
            this.Caption = caption;
            this.WixVariable = wixVariable;
        }

        public string Caption { get; private set; }

        private string WixVariable { get; set; }

        public string Value
        {
            get
            {
                // The first read pulls the variable from the bundle, expands it through the
                // engine's FormatString and strips surrounding double quotes. It then stores the
                // result back, so the bundle holds the expanded form. For example "C:\Data" with
                // its quotes becomes C:\Data. A null or empty value is cached as is and not
                // written back.
                if (!_isValueRetrieved)
                {
                    _value = this.ReadVariableFromBundle(this.WixVariable);
                    if (!string.IsNullOrEmpty(_value))
                    {
                        _value = this.Bootstrapper.Engine.FormatString(_value);
                        _value = _value.Trim('"');
                        this.WriteVariableToBundle(this.WixVariable, _value);
                    }
                    _isValueRetrieved = true;
                }
                return _value;
            }
            set
            {
                // Writing only on change avoids a redundant bundle write and change event when a
                // binding pushes back the same string.
                if (_value != value)
                {
                    _value = value;
                    this.WriteVariableToBundle(this.WixVariable, _value);
                    this.NotifyOfPropertyChange(() => Value);
                }
            }
        }
    }

    public sealed class ConfigurationViewModel : PageViewModelBase
    {
        public List<ConfigurationGroupViewModel> ConfigurationGroups { get; set; }

        public ConfigurationViewModel(RootViewModel rootViewModel)
            : base(rootViewModel)
        {
            this.ConfigurationGroups = new List<ConfigurationGroupViewModel>();

            foreach (ConfigurationInfo item in rootViewModel.Configuration.Ui.Pages.ConfigurationPage.ConfigurationDetails)
            {
                var isHide = false;
                // Entries with no package ids are always shown.
                if (!string.IsNullOrEmpty(item.PackageIds))
                {
                    // For a list such as "A,B", the group is hidden when any listed package is
                    // deselected; an id that matches nothing leaves packageItem null and does not
                    // hide the group.
                    var packageIds = item.PackageIds.Split(',');
                    PackageItemViewModel packageItem = null;
                    foreach (var packageId in packageIds)
                    {
                        packageItem = this.RootViewModel.PackagesList.FirstOrDefault(e => e.PackageId == packageId);
                        isHide |= packageItem is not null && !packageItem.IsSelected;
                    }
                }

                if (isHide)
                {
                    continue;
                }

                var configurationGroup = new ConfigurationGroupViewModel(item.Caption, item.Description);

                // Each bundle variable becomes one item: its Name is the variable that gets read
                // and written, and its Caption is only displayed.
                foreach (var configurationItem in item.WixVariables.Select(wix => new ConfigurationItemViewModel(this.Bootstrapper, wix.Caption, wix.Name)))
                {
                    configurationGroup.ConfigurationItems.Add(configurationItem);
                }
                this.ConfigurationGroups.Add(configurationGroup);
            }

            // SetNextPage runs inside the constructor, so a page with nothing to show is passed
            // over; the Can flags below are still set on this instance.
            if (this.ConfigurationGroups.Count == 0)
            {
                this.RootViewModel.SetNextPage();
            }

            this.CanCancel = true;
            this.CanBack = true;
            this.CanNext = true;
        }
    }
}
