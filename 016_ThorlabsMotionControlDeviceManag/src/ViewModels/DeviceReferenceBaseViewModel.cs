using System;
using System.Windows.Media.Imaging;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    public abstract class DeviceReferenceBaseViewModel : ObservableObject
    {

        private string _description;

        /// <summary>
        /// Derived types supply the identification and description text.
        /// </summary>
        public abstract string DisplayName { get; }
        public abstract string SerialNo { get; }
        public abstract string FullDescription { get; }
        public abstract bool ShowExtendedDescription { get; }

        /// <summary>
        /// Fires when the device details change (when property changed "Description" changes)
        /// </summary>
        public event EventHandler DeviceDetailsChanged;

        /// <summary>
        /// Gets a value indicating whether a description is set.
        /// </summary>
        public bool ShowDescription
        {
            // True only for a non-empty description.
            get { return (!string.IsNullOrEmpty(_description)); }
        }
        /// <summary>
        /// Gets the image.
        /// </summary>
        public BitmapImage Image { get; protected set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                RaisePropertyChanged(() => Description);
                // Every set raises the event, even when the value is unchanged.
                FireDeviceDetailsChanged();
            }
        }

        protected void FireDeviceDetailsChanged()
        {
            // Copied to a local so a handler removed on another thread can't cause a null call.
            var handler = DeviceDetailsChanged;
            if (handler != null)
                handler(this, null);
        }
    }
}
