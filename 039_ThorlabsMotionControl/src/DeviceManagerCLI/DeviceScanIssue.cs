/*
 * Holds one issue found during a device scan: an integer id, a description and whether an
 * automatic fix is offered. All three values come through the constructor; the property setters
 * are private, so outside code can only read them.
 */
namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    using System.Runtime.InteropServices;

    public class DeviceScanIssue
    {
        private int _internalId = 0;
        private string _description = null;
        private bool _automaticFixAvailable = true;

        /// <summary>
        /// The field initializers are overwritten here, because this is the only constructor.
        /// </summary>
        public DeviceScanIssue(int internalId, string description, [MarshalAs(UnmanagedType.I1)] bool automaticFixAvailable)
        {
            this._internalId = internalId;
            this._description = description;
            this._automaticFixAvailable = automaticFixAvailable;
        }

        public bool AutomaticFixAvailable
        {
            // Both the getter's return value and the setter's parameter are marshalled as a
            // one-byte boolean.
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                return this._automaticFixAvailable;
            }
            [param: MarshalAs(UnmanagedType.I1)]
            private set
            {
                this._automaticFixAvailable = value;
            }
        }

        public string Description
        {
            get
            {
                return this._description;
            }
            private set
            {
                this._description = value;
            }
        }

        public int InternalId
        {
            get
            {
                return this._internalId;
            }
            private set
            {
                this._internalId = value;
            }
        }
    }
}
