/*
 * Takes batches of log items gathered by the LogCollector base and forwards each one to the
 * default event logger. An item carrying an extended log type becomes an extended entry; any other
 * item becomes a plain entry. Device ids are normalised before forwarding, and the batch is always
 * reported as processed.
 */
using System.Collections.Generic;
using System.Linq;

using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules
{
    public class LogManager : LogCollector
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public LogManager(string settingsFolder) : base(settingsFolder)
        {
        }

        /// <summary>
        /// Process log items
        /// </summary>
        protected override bool ProcessLogItems(List<LogItem> logItems)
        {
            foreach (LogItem item in logItems)
            {
                var id = item.IDString;
                if (string.IsNullOrEmpty(id))
                {
                    // Items without an id are logged under "$0000".
                    id = "$0000";
                }
                else if ((id.Length < 8) && !id.StartsWith("$"))
                {
                    // serial numbers are 8 chars, 0 prefixed - need to add prefix
                    if (id.All(c => c >= '0' && c <= '9'))
                    {
                        // Only all-digit ids shorter than eight characters get the "$" prefix.
                        // "1234" becomes "$1234", while "12345678" and "12ab" stay as they are.
                        id = "$" + id;
                    }
                }

                var data = item.DataProperties();

                // The item's own timestamp is kept, not the time it was forwarded.
                var sendTime = item.Time;
                if (item.ExtendedLogType != null)
                {
                    EventLogManager.DefaultLogger.EventBuilderAppend(new ExtendedEventLogEntry(id, (Tools.Logging.ExtendedLoggingCatagory)item.ExtendedLogType.Value,
                            item.Message, data, sendTime));
                }
                else
                {
                    EventLogManager.DefaultLogger.EventBuilderAppend(new EventLoggerEntry(id, item.Message, item.LogType, null, data, sendTime));
                }
            }
            return true;
        }
    }
}
