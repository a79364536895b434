/*
 * Drives page navigation in the setup UI. At construction, a subclass supplies an XPath to a
 * sequence element in the configuration document. Each child element with a recognized name is
 * appended, in document order, as a Pages value in a linked list. SetPage finds the requested
 * value in that list, builds the matching view with the root view model, and shows it as
 * CurrentControl. NextPage and PreviousPage read the neighbours of the current node.
 */
using System.Collections.Generic;
using System.Windows;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Wix.Jallavex.Setup.UI.Classes.Configuration;
using Wix.Jallavex.Setup.UI.Enums;
using Wix.Jallavex.Setup.UI.ViewModels;
using Wix.Jallavex.Setup.UI.Views;

namespace Wix.Jallavex.Setup.UI.Classes
{
    public abstract class PageController
    {

        #region [================= Public Properties =================]

        /// <summary>
        /// Returns None when no page is current or the current page is last. It also returns None
        /// when the page last set was not in the sequence.
        /// </summary>
        public Pages NextPage
        {
            get
            {
                if(_currentPage != null && _currentPage.Next != null)
                    return _currentPage.Next.Value;
                return Pages.None;
            }

        }

        public Pages PreviousPage
        {
            get
            {
                if (_currentPage != null && _currentPage.Previous != null)
                    return _currentPage.Previous.Value;
                return Pages.None;
            }
        }
        #endregion

        #region [================= Constructors =================]

        /// <summary>
        /// The base constructor calls GetSequenceBaseNodeName before any subclass constructor body
        /// runs, so overrides must not rely on subclass fields. If the XPath matches nothing,
        /// reading ChildNodes on the null node throws here.
        /// </summary>
        protected PageController(RootViewModel rootViewModel)
        {
            _rootViewModel = rootViewModel;
            InitializePageSequence();
        }

        #endregion
  
        #region [================= Abstract Methods =================]

        protected abstract string GetSequenceBaseNodeName();
        #endregion

        #region [================= Fields =================]

        private readonly RootViewModel _rootViewModel;
        private LinkedList<Pages> _pageSequence;
        private LinkedListNode<Pages> _currentPage;

        #endregion

        #region [================= Public Methods =================]

        /// <summary>
        /// Throws if the sequence is empty, because First is then null.
        /// </summary>
        public void SetFirstPage()
        {
            SetPage(_pageSequence.First.Value);
        }

        public void SetPage(Pages newPage)
        {
            // Find returns the first matching node, so a page listed twice always resolves to its
            // first position. A page missing from the sequence gives null, and navigation from it
            // then reports None.
            var newNode = _pageSequence.Find(newPage);
            // Selecting the page that is already current does nothing, so its view is not rebuilt.
            // A page outside the sequence is rebuilt on every call, since null never passes this
            // check.
            if (newNode != null && newNode == _currentPage)
                return;
            _currentPage = newNode;

            FrameworkElement viewControl = null;

            // The checks are independent, but at most one can match, because each compares against
            // a different enum value.
            if (newPage == Pages.WelcomePage)
            {
                _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Initializing WelcomePage");
                viewControl = new WelcomePageView(_rootViewModel);
            }

            if (newPage == Pages.FeaturesPage)
            {
                _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Initializing Features Page");
                viewControl = new FeaturesPageView(_rootViewModel);
            }

            if (newPage == Pages.ConfigurationPage)
            {
                _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Initializing Configuration Page");
                viewControl = new ConfigurationPageView(_rootViewModel);
            }

            if (newPage == Pages.ProgressPage)
            {
                _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Initializing Progress Page");
                viewControl = new ProgressPageView(_rootViewModel);
            }

            if (newPage == Pages.FinishPage)
            {
                _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Initializing Finish Page");
                viewControl = new FinishPageView(_rootViewModel);
            }

            if (newPage == Pages.FinishErrorPage)
            {
                _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Initializing Finish Page");
                viewControl = new FinishErrorPageView(_rootViewModel);
            }
            
            if (newPage == Pages.WaitPage)
            {
                _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Initializing Wait Page");
                viewControl = new WaitPageView(_rootViewModel);
            }

            if( newPage == Pages.UninstallPage )
            {
                _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Initializing Uninstall Page");
                viewControl = new UninstallPageView(_rootViewModel);
            }



            // A page with no branch above, such as None, sets the control to null. A view model
            // that moved on to another page while it was built, as an empty configuration page
            // does, leaves the control that the nested call set.
            if (_currentPage == newNode)
                _rootViewModel.CurrentControl = viewControl;
        }
        #endregion

        #region Private methods 

        /// <summary>
        /// Names are compared case-sensitively. Unrecognized children, such as comment nodes, are
        /// skipped, and repeated names are added again. For example, children WelcomePage,
        /// FeaturesPage and ProgressPage give the chain Welcome, Features, Progress.
        /// </summary>
        private void InitializePageSequence()
        {
            _pageSequence = new LinkedList<Pages>();
            var nodes =
                ConfigurationLoader.GetConfigurationNode(GetSequenceBaseNodeName()).ChildNodes;

            foreach (System.Xml.XmlNode pageNode in nodes)
            {
                if (string.Equals(pageNode.Name, "WelcomePage"))
                    _pageSequence.AddLast(Pages.WelcomePage);
                else if (string.Equals(pageNode.Name, "FeaturesPage"))
                    _pageSequence.AddLast(Pages.FeaturesPage);
                else if (string.Equals(pageNode.Name, "ConfigurationPage"))
                    _pageSequence.AddLast(Pages.ConfigurationPage);
                else if (string.Equals(pageNode.Name, "ProgressPage"))
                    _pageSequence.AddLast(Pages.ProgressPage);
                else if (string.Equals(pageNode.Name, "FinishPage"))
                    _pageSequence.AddLast(Pages.FinishPage);
                else if (string.Equals(pageNode.Name, "FinishErrorPage"))
                    _pageSequence.AddLast(Pages.FinishErrorPage);
                else if (string.Equals(pageNode.Name, "WaitPage"))
                    _pageSequence.AddLast(Pages.WaitPage);
                else if (string.Equals(pageNode.Name, "UninstallPage"))
                    _pageSequence.AddLast(Pages.UninstallPage);
            }

        }
        #endregion
    }

    /// <summary>
    /// Takes its page order from the install UI sequence in the configuration.
    /// </summary>
    public class PageUiController : PageController
    {
        public PageUiController(RootViewModel rootViewModel)
            : base(rootViewModel) { }

        protected override string GetSequenceBaseNodeName()
        {
            // Every step carries the "ns:" prefix bound by ConfigurationLoader.
            return "/ns:BootstrapperConfig/ns:Sequences/ns:InstallUiSequence";
        }

       
    }
}
