/*
 * Drives a wizard: an ordered list of page view models with one current page, moved between by
 * Back, Next, Finish and Cancel commands. Every navigation ends in ChangePage. ChangePage asks the
 * current page's OnLeavingPage whether it may be left, then updates PageIndex and CurrentPage and
 * calls OnOpeningPage on the new page. The current page's four navigation flags are mirrored by
 * subscribing to its PropertyChanged event while it is current. Pages call back through
 * IWizardCollection, whose PerformAction the commands also reach, and adding or removing pages
 * re-derives PageIndex from where the current page now sits.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace Thorlabs.MotionControl.Tools.WPF.UI.ViewModels
{
    public class WizardCollectionViewModel : ObservableObject, IDisposable, IWizardCollection
    {
        public enum Actions { Back, Next, Finish, Cancel }

        WizardPageBaseViewModel _currentPage;
        int _pageIndex;
        readonly ObservableCollection<WizardPageBaseViewModel> _pages = new ObservableCollection<WizardPageBaseViewModel>();

        public WizardCollectionViewModel()
        {
            // -1 means no page is shown; Initialize or a navigation action selects a real page.
            PageIndex = -1;
            CurrentPage = null;
        }

        #region Public Properties

        [Bindable(true)]
        public bool IsBackAllowed
        {
            get { return (CurrentPage != null) && (CurrentPage.IsBackAllowed); }
        }

        [Bindable(true)]
        public bool IsCancelAllowed
        {
            get { return (CurrentPage != null) && (CurrentPage.IsCancelAllowed); }
        }

        [Bindable(true)]
        public bool IsFinishAllowed
        {
            get { return (CurrentPage != null) && (CurrentPage.IsFinishAllowed); }
        }

        [Bindable(true)]
        public bool IsNextAllowed
        {
            get { return (CurrentPage != null) && (CurrentPage.IsNextAllowed); }
        }
        [Bindable(true)]
        public WizardPageBaseViewModel CurrentPage
        {
            get => _currentPage;

            private set
            {
                // Reassigning the same page does nothing, which also avoids subscribing the
                // handler twice. Otherwise the subscription moves from the old page to the new
                // one, and all four flags are announced since they now read from a different page.
                if (ReferenceEquals(_currentPage, value)) return;
                if (_currentPage != null)
                {
                    CurrentPage.PropertyChanged -= CurrentPage_PropertyChanged;
                }
                _currentPage = value;
                RaisePropertyChanged(() => CurrentPage);
                if (_currentPage != null)
                {
                    CurrentPage.PropertyChanged += CurrentPage_PropertyChanged;
                }
                RaisePropertyChanged(()=>IsBackAllowed);
                RaisePropertyChanged(() => IsNextAllowed);
                RaisePropertyChanged(() => IsFinishAllowed);
                RaisePropertyChanged(() => IsCancelAllowed);
            }
        }

        [Bindable(true)]
        public int PageCount
        {
            get => _pages.Count;
        }

        [Bindable(true)]
        public int PageNo
        {
            // One-based position for display: PageIndex 0 shows as page 1, and -1 before
            // initialization shows as 0.
            get => PageIndex+1;
        }

        [Bindable(true)]
        public int PageIndex
        {
            get => _pageIndex;

            private set
            {
                _pageIndex = value;
                RaisePropertyChanged(() => PageIndex);
                RaisePropertyChanged(() => PageNo);

                // The flags read from CurrentPage, but they are announced here too because
                // UpdatePageParameters sets PageIndex without changing the page.
                RaisePropertyChanged(() => IsBackAllowed);
                RaisePropertyChanged(() => IsNextAllowed);
                RaisePropertyChanged(() => IsFinishAllowed);
                RaisePropertyChanged(() => IsCancelAllowed);
            }
        }

        [Bindable(true)]
        public ObservableCollection<WizardPageBaseViewModel> Pages
        {
            get => _pages;
        }

        #endregion Public Properties

        #region Bindable Commands

        ICommand _getBackCommand;
        public ICommand ClickBackCommand
        {
            // Commands are created once on first access, and all of them go through PerformAction.
            get => _getBackCommand ?? (_getBackCommand = new RelayCommand(() => PerformAction(Actions.Back)));
        }

        private ICommand _getNextCommand;
        public ICommand ClickNextCommand
        {
            get => _getNextCommand ?? (_getNextCommand = new RelayCommand(() => PerformAction(Actions.Next)));
        }

        private ICommand _getFinishCommand;
        public ICommand ClickFinishCommand
        {
            get => _getFinishCommand ?? (_getFinishCommand = new RelayCommand(() => PerformAction(Actions.Finish)));
        }

        private ICommand _getCancelCommand;
        public ICommand ClickCancelCommand
        {
            get => _getCancelCommand ?? (_getCancelCommand = new RelayCommand(() => PerformAction(Actions.Cancel)));
        }

        #endregion Bindable Commands

        #region IDisposable Interface

        void IDisposable.Dispose()
        {
            // Clearing CurrentPage also unsubscribes from the last page's PropertyChanged event.
            PageIndex = -1;
            CurrentPage = null;
        }

        #endregion IDisposable Members

        #region IWizardCollection Methods

        /// <summary>
        /// Returns true when the page changed or was already the target. Returns false when no move
        /// applies or the current page refused to be left.
        /// </summary>
        bool IWizardCollection.PerformAction(Actions requiredAction)
        {
            switch(requiredAction)
            {
                case Actions.Back:
                    // Back on the first page does nothing and returns false.
                    if(PageIndex > 0)
                    return ChangePage(PageIndex - 1);
                    break;
                case Actions.Next:
                    // A page's NextPageName takes precedence over list order; if no page has that
                    // name, MoveTo returns false and the sequential step below is not tried.
                    if ((_currentPage != null) && (!string.IsNullOrEmpty(_currentPage.NextPageName)))
                        return MoveTo(_currentPage.NextPageName);
                    // Example: with 3 pages and index 2, the test 2 < 2 fails, so Next on the last
                    // page returns false.
                    if (PageIndex < (PageCount - 1))
                        return ChangePage(PageIndex+1);
                    break;
                case Actions.Cancel:
                    // Cancel tells the current page to abort before returning to page 0; Finish
                    // returns to page 0 without aborting.
                    Abort();
                    return ChangePage(0);
                case Actions.Finish:
                    return ChangePage(0);
            }
            return false;
        }

        public void Abort()
        {
            _currentPage.Abort();
        }

        public bool AddPage(int index, WizardPageBaseViewModel page)
        {
            // An index past the end appends instead of failing.
            if((index < 0) || (page == null)) return false;
            if (index >= _pages.Count) return AddPage(page);
            _pages.Insert(index, page);
            UpdatePageParameters();
            return true;
        }

        public bool AddPage(WizardPageBaseViewModel page)
        {
            if (page == null) return false;
            _pages.Add(page);
            UpdatePageParameters();
            return true;
        }

        public bool AddPages(int index, List<WizardPageBaseViewModel> pages)
        {
            if ((index < 0) || (pages == null)) return false;
            if (pages.Where(p => p != null).ToList().Count == 0)
                return false;
            if(index >= _pages.Count)
            {
                foreach (var page in pages)
                {
                    _pages.Add(page);
                }
            }
            else
            {
                foreach (var page in pages)
                { 
                    // index is incremented after each insert so the pages keep their given order;
                    // for example, inserting [A, B] at 1 into [P, Q] gives [P, A, B, Q].
                    _pages.Insert(index++, page);
                }
            }
            UpdatePageParameters();
            return true;
        }

        public void Initialize(int page)
        {
            // The requested page is clamped into range: with 4 pages, 10 becomes 3 and -2 becomes
            // 0.
            ChangePage(Math.Max(0, Math.Min(page, _pages.Count - 1)));
        }

        public void Initialize(int page, List<WizardPageBaseViewModel> pages)
        {
            // The new pages go at the front, ahead of any already added.
            AddPages(0, pages);
            ChangePage(Math.Max(0, Math.Min(page, _pages.Count - 1)));
        }

        public bool MoveTo(string name)
        {
            for (int c = 0; c < PageCount; c++ )
            {
                // Names are compared exactly, and the first match wins.
                if (_pages[c].Name != name) continue;
                ChangePage(c);
                return true;
            }
            return false;
        }

        public bool RemovePage(int index)
        {
            // The current page and the only remaining page cannot be removed.
            if ((index < 0) || (index >= _pages.Count) || (_pages.Count <= 1) || (index == PageIndex)) return false;
            _pages.RemoveAt(index);
            UpdatePageParameters();
            return true;
        }

        public bool RemovePage(WizardPageBaseViewModel page)
        {
            if (!_pages.Contains(page) || (_pages.Count <= 1) || (ReferenceEquals(page, CurrentPage))) return false;
            _pages.Remove(page);
            UpdatePageParameters();
            return true;
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Forwards only the four navigation flags; other property changes on the page are ignored
        /// here.
        /// </summary>
        void CurrentPage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsBackAllowed":
                    RaisePropertyChanged(() => IsBackAllowed);
                    break;
                case "IsCancelAllowed":
                    RaisePropertyChanged(() => IsCancelAllowed);
                    break;
                case "IsFinishAllowed":
                    RaisePropertyChanged(() => IsFinishAllowed);
                    break;
                case "IsNextAllowed":
                    RaisePropertyChanged(() => IsNextAllowed);
                    break;
            }
        }

        #endregion Event Handling

        #region Private Methods

        bool ChangePage(int newPageIndex)
        {
            // Returns true without calling OnLeavingPage or OnOpeningPage when the target is
            // already current.
            if (newPageIndex == PageIndex) return true;
            if ((CurrentPage != null) && (!CurrentPage.OnLeavingPage()))
                return false;
            // Compared against the old index, so moving from -1 to 0 on initialization counts as
            // forwards, while Finish or Cancel back to 0 counts as backwards.
            bool isMovingForwards = newPageIndex > PageIndex;
            PageIndex = newPageIndex;
            CurrentPage = _pages[PageIndex];
            CurrentPage?.OnOpeningPage(isMovingForwards);
            return true;
        }

        bool IsLastPage(int pageIndex)
        {
            return pageIndex == (PageCount - 1);
        }

        private bool PerformAction(Actions requiredAction)
        {
            return ((IWizardCollection) this)?.PerformAction(requiredAction) == true;
        }

        private void UpdatePageParameters()
        {
            RaisePropertyChanged(() => PageCount);
            // Inserting or removing pages before the current one shifts its position; for example,
            // inserting one page at 0 while on index 2 makes PageIndex 3.
            PageIndex = _pages.IndexOf(CurrentPage);
        }

        #endregion Private Methods
    }
}
