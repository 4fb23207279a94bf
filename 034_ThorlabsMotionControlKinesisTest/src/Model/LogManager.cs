/*
 * Receives batches of log items from the device layer and forwards each one to the default event
 * logger, first normalising its ID string. Items carrying an extended log type become extended
 * entries; all others become plain entries with the item's log type, message, data properties and
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Model
{
    public class LogManager : LogCollector
    {
        public LogManager(string settingsFolder) : base(settingsFolder)
        {
        }

        protected override bool ProcessLogItems(List<LogItem> logItems)
        {
            foreach (var logItem in logItems)
            {
                string idString = logItem.IDString;
                // A missing ID gets a fixed placeholder. A short all-digit ID such as "42" becomes
                // "$42", while "A42" or an ID of eight or more characters passes through
                // unchanged.
                if (String.IsNullOrEmpty(idString))
                {
                    idString = "$0000";
                }
                else if ((idString.Length < 8) && !idString.StartsWith("$"))
                {
                    if (idString.All(c => (c >= '0') && (c <= '9')))
                    {
                        idString = "$" + idString;
                    }
                }

                var dataDict = logItem.DataProperties();
                var time = logItem.Time;
                if (logItem.ExtendedLogType.HasValue)
                {
                    EventLogManager.DefaultLogger.EventBuilderAppend(
                        new ExtendedEventLogEntry(idString, (Tools.Logging.ExtendedLoggingCatagory)logItem.ExtendedLogType.Value, logItem.Message, dataDict, time)
                    );
                    // Skips the plain-entry path so that each item is logged exactly once.
                    continue;
                }
                EventLogManager.DefaultLogger.EventBuilderAppend(
                    new EventLoggerEntry(idString, logItem.Message, logItem.LogType, null, dataDict, time)
                );
            }
            // Reports success for every batch.
            return true;
        }
    }
}
