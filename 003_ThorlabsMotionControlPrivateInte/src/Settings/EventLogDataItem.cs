/*
 * A string-keyed dictionary of event log values that can print itself as indented "key = value"
 * lines.
 */
using System.Collections.Generic;
using System.Text;

namespace Thorlabs.MotionControl.PrivateInternal.Settings
{
    // class to handle event log
    public class EventLogDataItem : Dictionary<string, object>
    {
        // Constructors
        public EventLogDataItem()
        {
        }
        public EventLogDataItem(object value)
        {
            Add("Value", value);
        }
        public EventLogDataItem(string name, object value)
        {
            Add(name, value);
        }

        // Methods
        public void AddGroupElement(string group, string element, object value)
        {
            // Joins group and element with a colon, so ("Trig1", "Mode") gives "Trig1:Mode"; Add
            // throws if that key already exists.
            this.Add(group + ":" + element, value);
        }
        public void GetContent(StringBuilder sb)
        {
            // A leading blank line is added only when there are two or more entries.
            if (Count > 1)
                sb.AppendLine();
            foreach (var key in this.Keys)
            {
                sb.AppendLine(" \t" + key + " = " + this[key]);
            }
        }
    }
}
