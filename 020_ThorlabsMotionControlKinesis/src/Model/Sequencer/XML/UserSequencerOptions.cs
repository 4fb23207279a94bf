namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer.XML
{
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using Thorlabs.MotionControl.Tools.Common;

    /// <summary>
    /// User layout settings for the sequencer, kept as a single shared instance and stored through
    /// UserSettings.
    /// </summary>
    [Serializable]
    public class UserSequencerOptions
    {
        private static object _instanceLock = new object();

        private static UserSequencerOptions _instance;

        /// <summary>
        /// Gets the options instance.
        /// </summary>
        /// <value>
        /// The  options instance.
        /// </value>
        public static UserSequencerOptions Instance
        {
            get
            {
                // Double-checked lock: the first check skips locking once loaded, and the second
                // stops two threads both loading.
                if(_instance == null)
                {
                    lock (_instanceLock)
                    {
                        if(_instance == null)
                        {
                            if (_instance == null)
                            {
                                //load previous instance from disk 
                                _instance = UserSettings.ReadUserSetting<UserSequencerOptions>(SettingsNames.SequencerSettings, new UserSequencerOptions());
                            }

                            // Falls back to a fresh default if the read returned null.
                            return _instance ?? (_instance = new UserSequencerOptions());
                        }

                       
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Saves the settings.
        /// </summary>
        public static void SaveSettings()
        {
            // Nothing is written if Instance was never read.
            if(_instance != null)
            {
                UserSettings.WriteUserSetting<UserSequencerOptions>(SettingsNames.SequencerSettings, _instance);
            }
        }

        public UserSequencerOptions()
        {
            this.ShowSequencerCollection = false;
            this.ShowRepeatOptions = true;
            this.ShowLoggingOptions = false;
            this.ShowHelpOptions = true;
            this.ContentPaneWidth = 450d;
        }

        /// <summary>
        /// Show Sequencer Collection 
        /// </summary>
        [XmlAttribute()]
        [DefaultValue(false)]
        public bool ShowSequencerCollection { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [expand repeat options].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [expand repeat options]; otherwise, <c>false</c>.
        /// </value>
        [XmlAttribute()]
        [DefaultValue(true)]
        public bool ShowRepeatOptions { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [expand Logging options].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [expand Logging options]; otherwise, <c>false</c>.
        /// </value>
        [XmlAttribute()]
        [DefaultValue(false)]
        public bool ShowLoggingOptions { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether [expand help options].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [expand help options]; otherwise, <c>false</c>.
        /// </value>
        [XmlAttribute()]
        [DefaultValue(true)]
        public bool ShowHelpOptions { get; set; }

        /// <summary>
        /// The constructor sets this to 450, matching the DefaultValue that keeps a stored 450
        /// out of the file.
        /// </summary>
        [XmlAttribute()]
        [DefaultValue(450d)]
        public double ContentPaneWidth { get; set; }


    }
}
