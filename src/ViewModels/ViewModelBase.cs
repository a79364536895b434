using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Wix.Jallavex.Setup.UI.ViewModels
{
    /// <summary>
    /// View model that reads and writes the bundle's string variables through the engine.
    /// </summary>
    public abstract class ViewModelBase : Caliburn.Micro.PropertyChangedBase
    {
        protected ViewModelBase(BootstrapperApplication bootstrapper)
        {
            this.Bootstrapper = bootstrapper;
        }

        public BootstrapperApplication Bootstrapper { get; private set; }

        /// <summary>
        /// Null when the bundle has no variable of that name.
        /// </summary>
        protected string ReadVariableFromBundle(string name)
        {
            if (!this.Bootstrapper.Engine.StringVariables.Contains(name))
                return null;
            return this.Bootstrapper.Engine.StringVariables[name];
        }

        protected void WriteVariableToBundle(string name, string value)
        {
            this.Bootstrapper.Engine.StringVariables[name] = value;
        }
    }
}
