/*
 * Bindable rows for the features page. Feature and package rows each expose selection and
 * checkability flags that raise change notifications. The page view model returns the root's own
 * package list, so selections made here are the same IsSelected values the configuration page
 * checks when hiding groups. During an upgrade the page relabels the next button and blocks going
 * back.
 */
using System;
using System.Collections.Generic;

namespace Wix.Jallavex.Setup.UI.ViewModels
{
    /// <summary>
    /// Two constructors: one for a row tied to a bundle variable, one carrying description and size
    /// text; each leaves the other's properties null.
    /// </summary>
    public sealed class FeatureItemViewModel : Caliburn.Micro.PropertyChangedBase
    {
        internal string FeatureId { get; private set; }
        private bool _IsCheckable = true;
        public FeatureItemViewModel(string featureId, string caption, string variable)
        {
            this.Caption = caption;
            this.Variable = variable;
            this.FeatureId = featureId;
        }

        public FeatureItemViewModel(string featureId, string caption, string description, string size)
        {
            this.Caption = caption;
            this.Description = description;
            this.Size = size;
            this.FeatureId = featureId;
        }

        private bool _isSelected;

        public string Caption { get; private set; }

        public string Description { get; set; }

        public string Size { get; set; }

        public string Variable { get; private set; }

        /// <summary>
        /// Example: description "Tools" and size "12 MB" yield "Descrption: Tools  Size:12 MB".
        /// </summary>
        public string DescriptionWithSize { get { return $"Descrption: {this.Description}  Size:{this.Size}"; } }

        public bool IsSelected
        {
            get { return _isSelected; }
            // Notifies on every assignment, even an unchanged value, unlike IsCheckable just
            // below, which returns early when the value is equal.
            set
            {
                _isSelected = value;
                this.NotifyOfPropertyChange(() => IsSelected);
            }
        }

        public bool IsCheckable
        {
            get
            {
                return _IsCheckable;
            }
            set
            {
                if (value.Equals(_IsCheckable))
                    return;

                _IsCheckable = value;
                this.NotifyOfPropertyChange(() => IsCheckable);
            }
        }
    }

    /// <summary>
    /// Bindable row for one bundle package and the features under it.
    /// </summary>
    public sealed class PackageItemViewModel : Caliburn.Micro.PropertyChangedBase
    {
        private bool _isSelected;
        private bool _IsCheckable = true;

        public string PackageId { get; set; }

        public string DisplayName { get; set; }

        public string Description { get; set; }

        public List<FeatureItemViewModel> FeaturesList { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                this.NotifyOfPropertyChange(() => IsSelected);
            }
        }

        public bool IsCheckable
        {
            get { return _IsCheckable; }
            set
            {
                // Raises a notification on every set, with no equality check.
                _IsCheckable = value;
                this.NotifyOfPropertyChange(() => IsCheckable);
            }
        }
    }

    public class FeaturesPageViewModel : PageViewModelBase
    {
        /// <summary>
        /// Returns the root's list itself, not a copy, so ticking a row here changes state shared
        /// with other pages.
        /// </summary>
        public List<PackageItemViewModel> PackagesList { get { return this.RootViewModel.PackagesList; } }

        /// <summary>
        /// Both overrides are fixed to true, so cancel and next stay enabled whatever the base
        /// class would compute.
        /// </summary>
        public override bool CanCancel
        {
            get
            {
                return true;
            }
        }

        public override bool CanNext
        {
            get
            {
                return true;
            }
        }

        public FeaturesPageViewModel(RootViewModel rootViewModel)
            : base(rootViewModel)
        {
            // On upgrade, next becomes the upgrade action and going back is disabled; otherwise
            // back is allowed.
            if (rootViewModel.IsUpgrading)
            {
                //--when upgrading disabling back operation
                this.NextButtonText = "Upgrade";
                this.CanBack = false;
            }
            else
            {
                this.CanBack = true;
            }
        }
    }
}
