/*
 * Holds a transport's comm spec, display text, provider and deletable flag, and exposes each
 * through a getter method. No member of this class assigns these fields.
 */
namespace Thorlabs.MotionControl.DeviceManagerCLI.Transport {
    #region TransportInfo

    public class TransportInfo
    {
        private string _comSpec;
        private string _displayText;
        private bool _isDeletable;
        private Providers _provider;

        public string GetComSpec()
        {
            return _comSpec;
        }

        public string GetDisplayText()
        {
            return _displayText;
        }

        public Providers GetProvider()
        {
            return _provider;
        }

        public bool IsDeletable()
        {
            return _isDeletable;
        }
    }

    #endregion TransportInfo
}
