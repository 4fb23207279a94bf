/*
 * Base class for a wizard page. It holds the page's name, an optional next-page name and the four
 * flags that tell the wizard which buttons are available, and lets derived pages ask the owning
 * collection to navigate. Move, finish and cancel requests check the aborting state and, unless
 * forced, the matching flag before handing off to the parent's PerformAction or MoveTo.
 * OnLeavingPage and OnOpeningPage are the hooks the collection calls on a page change, and
 * returning false from OnLeavingPage keeps the wizard on this page.
 */
namespace Thorlabs.MotionControl.Tools.WPF.UI.ViewModels
{
    public abstract class WizardPageBaseViewModel : ObservableObject
    {
        private bool _isAborting;
        private IWizardCollection _parent;
        private bool _isBackAllowed;
        private bool _isNextAllowed;
        private bool _isFinishAllowed;
        private bool _isCancelAllowed;
        private string _name = string.Empty;
        private string _nextPageName = string.Empty;
        /// <summary>
        /// The constructor always overwrites this through SetNavigationMode, with Manual unless
        /// another mode is passed.
        /// </summary>
        private NavigationMode _navigationMode = NavigationMode.Automatic;
        public enum NavigationMode { Manual, Automatic }

        protected WizardPageBaseViewModel(IWizardCollection parent, NavigationMode navigationMode = NavigationMode.Manual, string name = "", string nextPageName = "")
        {
            _parent = parent;
            _name = name;
            NextPageName = nextPageName;
            SetNavigationMode(navigationMode);
        }


        protected bool IsAborting()
        {
            return _isAborting;
        }

        protected void SetNavigationMode(NavigationMode mode)
        {
            _navigationMode = mode;
            // Automatic turns every button off, so navigation happens only through calls the page
            // makes. Manual enables Back, Next and Cancel but leaves Finish off until the page
            // sets it.
            if (_navigationMode == NavigationMode.Automatic)
            {
                IsBackAllowed = false;
                IsNextAllowed = false;
                IsFinishAllowed = false;
                IsCancelAllowed = false;
            }
            else
            {
                IsBackAllowed = true;
                IsNextAllowed = true;
                IsFinishAllowed = false;
                IsCancelAllowed = true;
            }
        }

        public bool IsBackAllowed
        {
            get => _isBackAllowed;
            set
            {
                // An unchanged value raises no notification, so the collection is told only of
                // real changes.
                if (_isBackAllowed == value) return;
                _isBackAllowed = value;
                RaisePropertyChanged(() => IsBackAllowed);
            }
        }
        public bool IsCancelAllowed
        {
            get => _isCancelAllowed;
            set
            {
                if (_isCancelAllowed == value) return;
                _isCancelAllowed = value;
                RaisePropertyChanged(() => IsCancelAllowed);
            }
        }
        public bool IsFinishAllowed
        {
            get => _isFinishAllowed;
            set
            {
                if (_isFinishAllowed == value) return;
                _isFinishAllowed = value;
                RaisePropertyChanged(() => IsFinishAllowed);
            }
        }
        public bool IsNextAllowed
        {
            get => _isNextAllowed;
            set
            {
                if (_isNextAllowed == value) return;
                _isNextAllowed = value;
                RaisePropertyChanged(() => IsNextAllowed);
            }
        }
        public string Name => _name;

        public string NextPageName
        {
            get => _nextPageName;
            set => _nextPageName = value;
        }

        public virtual void Abort()
        {
            // Nothing here clears the flag again, so every later navigation request from this page
            // is ignored.
            _isAborting = true;
        }

        public virtual void Cancel(bool force)
        {
            if (_isAborting) return;
            if (!IsCancelAllowed && !force) return;
            // With no parent the request does nothing.
            _parent?.PerformAction(WizardCollectionViewModel.Actions.Cancel);
        }

        public virtual void Finish(bool force)
        {
            if (_isAborting) return;
            if (!IsFinishAllowed && !force) return;
            _parent?.PerformAction(WizardCollectionViewModel.Actions.Finish);
        }

        public virtual void MoveBack(bool force)
        {
            if (_isAborting) return;
            if (!IsBackAllowed && !force) return;
            _parent?.PerformAction(WizardCollectionViewModel.Actions.Back);
        }

        public virtual void MoveNext(bool force)
        {
            if (_isAborting) return;
            if (!IsNextAllowed && !force) return;
            // With a NextPageName set, the page jumps by name instead of stepping to the next page
            // in order.
            if(string.IsNullOrEmpty(NextPageName))
                _parent?.PerformAction(WizardCollectionViewModel.Actions.Next);
            else
                MoveTo(NextPageName);
        }

        public bool MoveTo(string name)
        {
            // False when aborting, when there is no parent, or when no page has that name.
            return !_isAborting && (_parent != null) && _parent.MoveTo(name);
        }

        public virtual bool OnLeavingPage()
        {
            // Override to return false to keep the wizard on this page, for example while input is
            // invalid.
            return true;
        }

        public virtual bool OnOpeningPage(bool isMovingForwards)
        {
            return true;
        }
    }
}
