using System;
using System.Collections.Generic;
using std;

namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    public partial class LogItem
    {
        private unsafe NativeLogEntry Entry => NativeModule.LogEntry(*(long*)_nativePtr.Ptr());

        /// <summary>The ID of the device or component that logged the entry.</summary>
        public string IDString => Entry.ID;

        public string Message => Entry.Message;

        public DateTime Time => Entry.Time;

        public Dictionary<string, object> DataProperties()
        {
            return new Dictionary<string, object>(Entry.Properties);
        }
    }

    public abstract partial class LogCollector
    {
        private readonly NativeModule.LogCallback _callback;

        /// <summary>
        /// Collects the entries of the native log that the logging mask lets through, handing each
        /// to ProcessLogItems as it comes.
        /// </summary>
        protected unsafe LogCollector(string settingsFolder)
        {
            _callback = OnLogItem;
            NativeModule.AddLogCallback(_callback);
        }

        private unsafe void OnLogItem(void* item)
        {
            ProcessLogItems(new List<LogItem> { new LogItem((NativeStructData*)item, null) });
        }

        private void privateDispose()
        {
            NativeModule.RemoveLogCallback(_callback);
            _pOptions?.Dispose();
            _managedLogEventRelay?.Dispose();
        }
    }
}
