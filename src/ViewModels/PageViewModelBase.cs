/*
 * Base for wizard pages: it holds the root view model and exposes button captions, visibility and
 * enablement flags. Each flag raises a change notification through the Caliburn.Micro base on
 * every set, even when the value is unchanged. Next and Back commands move through the root's page
 * controller. Back visibility is fixed once, at construction, from the controller's PreviousPage.
 * Subclasses can override CanNext, CanBack, CanCancel and NextCommand.
 */
using System.Windows.Input;
using Wix.Jallavex.Setup.UI.Classes;
using Wix.Jallavex.Setup.UI.Enums;

namespace Wix.Jallavex.Setup.UI.ViewModels
{
    /// <summary>
    /// A wizard page: the navigation buttons' texts and states, Next to the next page of the
    /// sequence and Back to the previous one.
    /// </summary>
    public abstract class PageViewModelBase : ViewModelBase
    {
        /// <summary>
        /// Defaults: Next is shown and enabled with the caption "Next", Cancel is shown, and Back
        /// and Log are hidden.
        /// </summary>
        private string _nextButtonText = "Next";
        private bool _nextButtonVisible = true;
        private bool _backButtonVisible;
        private bool _cancelButtonVisible = true;
        private bool _logButtonVisible;
        private bool _canNext = true;
        private bool _canBack = true;
        private bool _canCancel = true;

        /// <summary>
        /// rootViewModel must be non-null and already have a PageController, since both are read
        /// here. Its Bootstrapper becomes this page's Bootstrapper through the base constructor.
        /// </summary>
        protected PageViewModelBase(RootViewModel rootViewModel)
            : base(rootViewModel.Bootstrapper)
        {
            this.RootViewModel = rootViewModel;
            // The controller already stands on this page, so a page with nothing before it in the
            // sequence, or outside it, shows no Back.
            this._backButtonVisible = rootViewModel.PageController.PreviousPage != Pages.None;
        }

        public RootViewModel RootViewModel { get; private set; }

        public string NextButtonText
        {
            get { return _nextButtonText; }
            set { _nextButtonText = value; this.NotifyOfPropertyChange(() => NextButtonText); }
        }

        public bool NextButtonVisible
        {
            get { return _nextButtonVisible; }
            set { _nextButtonVisible = value; this.NotifyOfPropertyChange(() => NextButtonVisible); }
        }

        public bool BackButtonVisible
        {
            get { return _backButtonVisible; }
            set { _backButtonVisible = value; this.NotifyOfPropertyChange(() => BackButtonVisible); }
        }

        public bool CancelButtonVisible
        {
            get { return _cancelButtonVisible; }
            set { _cancelButtonVisible = value; this.NotifyOfPropertyChange(() => CancelButtonVisible); }
        }

        public bool LogButtonVisible
        {
            get { return _logButtonVisible; }
            set { _logButtonVisible = value; this.NotifyOfPropertyChange(() => LogButtonVisible); }
        }

        /// <summary>
        /// A subclass override of the getter stops reading _canNext, while the base setter still
        /// stores the value and notifies.
        /// </summary>
        public virtual bool CanNext
        {
            get { return _canNext; }
            set { _canNext = value; this.NotifyOfPropertyChange(() => CanNext); }
        }

        public virtual bool CanBack
        {
            get { return _canBack; }
            set { _canBack = value; this.NotifyOfPropertyChange(() => CanBack); }
        }

        public virtual bool CanCancel
        {
            get { return _canCancel; }
            set { _canCancel = value; this.NotifyOfPropertyChange(() => CanCancel); }
        }

        /// <summary>
        /// Each read builds a new BaseCommand. Its predicate returns true in every case, so the
        /// command itself never disables the button. Which page comes next is left to
        /// RootViewModel.SetNextPage.
        /// </summary>
        public virtual ICommand NextCommand
        {
            get
            {
                return new BaseCommand(
                    executeAction: (o) =>
                    {
                        this.RootViewModel.SetNextPage();
                    },
                    canExecuteAction: (o) =>
                    {
                        return true;
                    });
            }
        }

        /// <summary>
        /// PreviousPage is read when the command executes, not when it is built, so Back follows
        /// the page the controller stands on at click time. Unlike NextCommand, this command is not
        /// virtual.
        /// </summary>
        public ICommand BackCommand
        {
            get
            {
                return new BaseCommand(
                    executeAction: (o) =>
                    {
                        this.RootViewModel.PageController.SetPage(this.RootViewModel.PageController.PreviousPage);
                    },
                    canExecuteAction: (o) =>
                    {
                        return true;
                    });
            }
        }
    }
}
