/*
 * Forwards each batch of collected log items to the default event logger, normalizing each item's
 * ID and choosing an extended or plain entry per item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.Kinesis.Model
{
    public class LogManager : LogCollector
    {
        public LogManager(string settingsFolder) : base(settingsFolder)
        {
        }

        protected override bool ProcessLogItems(List<LogItem> logItems)
        {
            foreach (var item in logItems)
            {
                var id = item.IDString;
                // A null or empty ID becomes "$0000"; a digits-only ID shorter than eight
                // characters gets a "$" prefix, so "1234" becomes "$1234", while "12a4" passes
                // through unchanged.
                if (string.IsNullOrEmpty(id))
                {
                    id = "$0000";
                }
                else if ((id.Length < 8) && (!id.StartsWith("$")))
                {
                    if (id.All(c => (c >= '0') && (c <= '9')))
                    {
                        id = "$" + id;
                    }
                }

                var props = item.DataProperties();
                var time = item.Time;
                // Extended items have their type cast to the logging library's category; the rest
                // keep their own log type.
                if (item.ExtendedLogType.HasValue)
                {
                    EventLogManager.DefaultLogger.EventBuilderAppend(new ExtendedEventLogEntry(id, (Tools.Logging.ExtendedLoggingCatagory)item.ExtendedLogType.Value, item.Message, props, time));
                }
                else
                {
                    EventLogManager.DefaultLogger.EventBuilderAppend(new EventLoggerEntry(id, item.Message, item.LogType, null, props, time));
                }
            }

            return true;
        }
    }
}
