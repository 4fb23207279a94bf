/*
 * Base for items in a more bar. Each item keeps its owning MoreBarViewModel and bindable flags for
 * being showable and for being the first or last showable item.
 */
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    public class MoreBarItemBase : ObservableObject
    {
        private bool _canShow;
        private bool _topItem;
        private bool _bottomItem;
        /// <summary>
        /// The CanShow setter dereferences this directly, so an item whose CanShow is set needs an
        /// owner.
        /// </summary>
        protected readonly MoreBarViewModel _owner;

        protected MoreBarItemBase(MoreBarViewModel owner)
        {
            _owner = owner;
        }

        public bool CanShow
        {
            get { return _canShow; }
            set
            {
                _canShow = value;
                RaisePropertyChanged(() => CanShow);
                // Every set, even to an unchanged value, makes the owner recompute its own CanShow
                // and reassign TopItem and BottomItem across its items.
                _owner.OnCanShowChanged();
            }
        }

        /// <summary>
        /// TopItem and BottomItem are assigned by the owner's CheckListEdges.
        /// </summary>
        public bool TopItem
        {
            get { return _topItem; }
            set
            {
                _topItem = value;
                RaisePropertyChanged(() => TopItem);
            }
        }

        public bool BottomItem
        {
            get { return _bottomItem; }
            set
            {
                _bottomItem = value;
                RaisePropertyChanged(() => BottomItem);
            }
        }

        internal void SetExtension(ExtMoreItemBase extension)
        {
            _owner?.SetExtension(extension);
        }
    }
}
