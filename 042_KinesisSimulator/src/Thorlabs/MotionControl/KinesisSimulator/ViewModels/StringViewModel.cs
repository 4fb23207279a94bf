using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels
{
    /// <summary>
    /// Used to Update the Output View of the DataGrid
    /// </summary>
    public class StringViewModel : ObservableObject
    {
        #region Fields
        private bool _selected;
        private readonly string _content;

        #endregion
        #region Constructor

        /// <summary>
        /// Overloaded Constructor
        /// </summary>
        /// <param name="content">Text to Display</param>
        public StringViewModel(string content)
        {
            _content = content;
            IsSelected = false;
        }
        #endregion
        #region Properties
        /// <summary>
        /// Indicates if the View is Selected
        /// </summary>
        public bool IsSelected
        {
            get { return _selected; }
            set 
            { 
                _selected = value;
                RaisePropertyChanged(()=>IsSelected);
            }
        }
        /// <summary>
        /// Overrides ToString()
        /// </summary>
        public override string ToString()
        {
            // The grid shows this text, so the content is fixed when the object is built.
            return _content;
        }
        #endregion
    }
}
