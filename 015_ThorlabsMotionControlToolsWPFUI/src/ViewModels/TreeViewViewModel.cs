/*
 * Base view model for one TreeView node, exposing expand, select and child state for binding, plus
 * an optional hyperlink text. IsExpanded, IsSelected and Children raise change notifications on
 * every set, so the view follows changes made from code. The constructor is protected, so nodes
 * are only created through derived classes.
 */
using System.Collections.ObjectModel;

namespace Thorlabs.MotionControl.Tools.WPF.UI.ViewModels
{
    /// <summary>
    /// ViewModel for the a single item of a TreeView control
    /// </summary>
    public class TreeViewViewModel : ObservableObject
    {
        protected TreeViewViewModel(string hyperlink = null)
        {
            _hyperlink = hyperlink;
        }

        #region Public Properties
        /// <summary>
        /// Tree node expanded status
        /// </summary>
        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                _isExpanded = value;
                RaisePropertyChanged(() => IsExpanded);
            }
        }

        /// <summary>
        /// Tree node selected status
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }

        /// <summary>
        /// Tree node children
        /// </summary>
        public ReadOnlyCollection<TreeViewViewModel> Children
        {
            get => _children;
            set
            {
                _children = value;
                RaisePropertyChanged(() => Children);
            }
        }

        public string HyperlinkText
        {
            get { return _hyperlink; }
            // Unlike the other properties, setting this raises no change notification, so a bound
            // view shows a new value only if it reads the property again.
            set { _hyperlink = value; }
        }

        #endregion

        #region Fields
        private bool _isExpanded;
        private bool _isSelected;
        private string _hyperlink;
        /// <summary>
        /// Read-only wrapper; changing a node's children means assigning a new collection through
        /// the setter so the change is announced.
        /// </summary>
        private ReadOnlyCollection<TreeViewViewModel> _children;
        #endregion
    }
}
