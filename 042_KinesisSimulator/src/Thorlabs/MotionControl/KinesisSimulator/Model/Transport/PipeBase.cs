/*
 * Abstract base for pipes that gives each pipe status and message event channels, an id tag and a
 * standard dispose pattern. It also has a helper that parses DATA(...) text into bytes.
 */
using System;
using System.Linq;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.Transport
{
    public abstract class PipeBase : IDisposable
    {
        #region Fields

        public StatusEvent StatusEvent;
        public MessageEvent MessageEvent;
        private readonly int _pipeID;
        private readonly string _pipeIDStr;
        private bool disposed;
        protected string _pipeName = "";

        #endregion Fields

        #region Properties

        public abstract bool IsRunning { get; }

        #endregion Properties

        #region Constructors

        protected PipeBase(int pipeID)
        {
            _pipeID = pipeID;
            // Same rule as the logger: ids below 10000000 get a "$" prefix.
            _pipeIDStr = (_pipeID < 10000000 ? "$" : "") + pipeID.ToString();
            StatusEvent = new StatusEvent();
            MessageEvent = new MessageEvent();
        }

        #endregion Constructors

        #region Methods

        public static byte[] StringToBytes(string str)
        {
            if (string.IsNullOrEmpty(str)) { return null; }
            // Check the string starts with DATA( and ends with )
            if (!(str.StartsWith("DATA(") && str.EndsWith(")"))) { return null; }
            // Each comma-separated item is parsed as hex, so "DATA(0A,FF)" gives {0x0A, 0xFF}. An
            // empty body, as in "DATA()", or a non-hex item throws FormatException, and a value
            // above FF throws OverflowException.
            return str.Substring(5, str.Length - 6).Split(new[] { ',' }).AsEnumerable().Select(s => Byte.Parse(s, System.Globalization.NumberStyles.HexNumber)).ToArray();
        }

        #region IDisposable Support

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                // Set before the work, so repeated calls do nothing, including a finalizer run
                // after an explicit dispose. Finalization is suppressed only on the explicit path.
                disposed = true;
                if (disposing)
                {
                    GC.SuppressFinalize(this);
                }
            }
        }

        public void Dispose()
        {
            if (!disposed)
            {
                Dispose(true);
            }
        }

        ~PipeBase()
        {
            Dispose(false);
        }

        #endregion IDisposable Support
        #endregion Methods
    }
}
