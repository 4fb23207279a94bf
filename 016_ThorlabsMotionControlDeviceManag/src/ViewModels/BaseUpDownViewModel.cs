using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    /// <summary>
    /// Shared state for a titled numeric up/down editor: units, visibility, validity and the layout
    /// group names used to line up columns.
    /// </summary>
    public abstract class BaseUpDownViewModel : ObservableObject
    {
        #region Private properties

        private string _units;
        private string _viewTitle;
        /// <summary>
        /// Starts visible; the constructor sets it again.
        /// </summary>
        private bool _isVisible = true;
        private bool _isInvalid;
        /// <summary>
        /// Default shared-size group names, so editors on one form align unless a caller overrides
        /// them.
        /// </summary>
        private string _titleGroupName = "NumericUpDownTitle";
        private string _unitsGroupName = "NumericUpDownUnits";
        private string _valueGroupName = "NumericUpDownValue";
        private bool _clipValueToMinMax;

        #endregion

        #region Protected fields

        /// <summary>
        /// May be null; derived classes check for null before marking it modified.
        /// </summary>
        protected readonly IEditableSource _owner;
        /// <summary>
        /// While false, value changes do not mark the owner as modified; constructors hold it false
        /// during setup.
        /// </summary>
        protected bool _updateOwner;

        #endregion

        #region Public events

        /// <summary>
        /// Raised on every IsInvalid assignment with the inverted flag, even when the value is
        /// unchanged.
        /// </summary>
        public event System.EventHandler<bool> IsValueValidChanged;
        public event System.EventHandler ActionCommand;

        #endregion

        #region Private fields

        private System.Windows.Input.ICommand _getActionCommand;
        
        #endregion

        /// <summary>
        /// Flag is cleared around setup so that initial property values never count as user edits.
        /// </summary>
        protected BaseUpDownViewModel(IEditableSource owner, string units = "", string viewTitle = "")
        {
            _updateOwner = false;
            _owner = owner;
            Units = units;
            ViewTitle = viewTitle;
            IsVisible = true;
            ClipValueToMinMax = true;
            _updateOwner = true;
        }

        #region Public properties
        /// <summary>
        /// Gets the click action command.
        /// </summary>
        public System.Windows.Input.ICommand ClickActionCommand => _getActionCommand ?? (_getActionCommand = new RelayCommand(() =>
        {
            // Null arguments are passed; handlers must not rely on the sender's event args.
            ActionCommand?.Invoke(this, null);
        }));

        public bool ClipValueToMinMax
        {
            get => _clipValueToMinMax;
            set
            {
                _clipValueToMinMax = value;
                RaisePropertyChanged(() => ClipValueToMinMax);
            }
        }

        /// <summary>
        /// Gets or sets the view title.
        /// </summary>
        /// <value>
        /// The view title.
        /// </value>
        public string ViewTitle
        {
            get => _viewTitle;
            set
            {
                _viewTitle = value;
                RaisePropertyChanged(() => ViewTitle);
            }
        }

        /// <summary>
        /// Gets or sets the units.
        /// </summary>
        /// <value>
        /// The units.
        /// </value>
       public string Units
        {
            get => _units;
            set
            {
                _units = value;
                RaisePropertyChanged(() => Units);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                _isVisible = value;
                RaisePropertyChanged(() => IsVisible);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is not valid.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance not valid; otherwise, <c>false</c>.
        /// </value>
         public bool IsInvalid
        {
            get => _isInvalid;
            set
            {
                _isInvalid = value;
                RaisePropertyChanged(() => IsInvalid);
                // Reads back through the property after the field is set, so handlers receive the
                // new validity.
                IsValueValidChanged?.Invoke(this, !IsInvalid);
            }
        }

        /// <summary>
        /// Gets or sets the name of the title group.
        /// </summary>
        /// <value>
        /// The name of the title group.
        /// </value>
        public string TitleGroupName
        {
            get => _titleGroupName;
            set
            {
                _titleGroupName = value;
                RaisePropertyChanged(() => TitleGroupName);
            }
        }

        /// <summary>
        /// Gets or sets the name of the units group.
        /// </summary>
        /// <value>
        /// The name of the units group.
        /// </value>
        public string UnitsGroupName
        {
            get => _unitsGroupName;
            set
            {
                _unitsGroupName = value;
                RaisePropertyChanged(() => UnitsGroupName);
            }
        }

        /// <summary>
        /// Gets or sets the name of the value group.
        /// </summary>
        /// <value>
        /// The name of the value group.
        /// </value>
        public string ValueGroupName
        {
            get => _valueGroupName;
            set
            {
                _valueGroupName = value;
                RaisePropertyChanged(() => ValueGroupName);
            }
        }
        #endregion
    }
}
