using System;
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;
using Xunit;

namespace MotionControl.Tests
{
    public class ToolsCommonTests
    {
        private enum Mode
        {
            [StringValue("Open loop")] Open = 1,
            Closed = 2,
        }

        [Fact]
        public void XmlUtilities_CreatesFindsAndDeletesPathElement()
        {
            var document = new XmlDocument();
            document.LoadXml("<DeviceList />");
            const string path = "Devices//Device[@Name='83000001']";

            Assert.Null(document.DocumentElement.GetChildElement(path, false));
            XmlElement created = XmlUtilities.GetChildElement(document.DocumentElement, path, true);
            Assert.Equal("<DeviceList><Devices><Device Name=\"83000001\" /></Devices></DeviceList>", document.OuterXml);
            Assert.Same(created, XmlUtilities.GetChildElement(document.DocumentElement, path, true));

            XmlUtilities.DeleteChild(document.DocumentElement, path);
            Assert.Null(document.DocumentElement.GetChildElement(path));
        }

        [Fact]
        public void XmlUtilities_ReadAttributeKeepsRefValueWhenUnreadable()
        {
            var document = new XmlDocument();
            document.LoadXml("<DeviceType ID='x' Count='3' />");
            uint id = 7;
            Assert.False(document.DocumentElement.ReadAttribute("ID", ref id));
            Assert.Equal(7u, id);
            Assert.True(XmlUtilities.ReadAttribute(document.DocumentElement, "Count", out int count));
            Assert.Equal(3, count);
            Assert.Null(document.DocumentElement.ReadAttribute("Missing"));
        }

        [Fact]
        public void EnumAttribute_ReadsStringValueAndFallsBack()
        {
            Assert.Equal("Open loop", EnumAttribute.GetStringValue(Mode.Open));
            Assert.Equal("Closed", Mode.Closed.GetStringValue());
            Assert.Equal(Mode.Closed, EnumAttribute.ValidateValue((Mode)5, Mode.Closed));
            Assert.Equal(Mode.Open, EnumAttribute.ValidateValue(Mode.Open, Mode.Closed));
            Assert.True(EnumAttribute.ParseFromDescription("Open loop", out Mode parsed));
            Assert.Equal(Mode.Open, parsed);
            Assert.False(EnumAttribute.ParseFromDescription("Unknown", out parsed));
        }

        [Fact]
        public void NumericExtensions_ScaleAndClamp()
        {
            Assert.Equal(18, 1.8m.ToIntScale(10m, 0, 65535));
            Assert.Equal(0, (-1m).ToIntScale(10m, 0, 65535));
            Assert.Equal(1.8m, 18.FromIntScale(10m, 0, 65535));
            Assert.Equal(16384, 16383.5m.ToInt());
        }

        [Fact]
        public void EventLogger_KeepsEntriesWithinLimitsAndHandsThemOn()
        {
            var logger = new EventLogger("test");
            logger.Settings.ErrorBufferLimit = 2;
            var received = new List<EventLoggerEntry>();
            logger.EventListChanged += (sender, e) => received.AddRange(e.EventList);

            logger.RecordInfo(1040, "Started");
            logger.RecordError("83000001", "Move failed", new InvalidOperationException("stalled"));
            logger.RecordError("83000001", "Command Error", "Timeout", new Dictionary<string, object> { { "Function Name", "Home" } });
            logger.RecordWarning(EventLogger.LogFilterID.Warning, "Invalid Device");

            Assert.Equal(4, received.Count);
            Assert.Equal("$1040", received[0].EventID);
            Assert.Equal("Timeout", received[2].ExtendedDetails[""]);
            Assert.Equal(new[] { "Started", "Command Error", "Invalid Device" }, logger.EventList.ConvertAll(item => item.Description));
            Assert.True(logger.ErrorsRecorded);
            Assert.Single(logger.ErrorList);
        }

        [Fact]
        public void EventLogManager_SequenceLoggerWritesFileBetweenStartAndStop()
        {
            string filename = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".log");
            var states = new List<bool>();
            EventHandler<EventLogManager.LoggerStateEventArgs> handler = (sender, e) => { if (e.SequenceID == "Seq1") states.Add(e.SequenceState); };
            EventLogManager.LoggerStateChanged += handler;
            try
            {
                var fileLogger = new FileLogger("Seq1", filename);
                EventLogManager.CreateLogger("Seq1", fileLogger, false);
                fileLogger.SetAlternateFormatter((entry, builder) => builder.AppendLine(entry.Type + ":" + entry.Description));
                fileLogger.StartLogging(false);
                Assert.True(EventLogManager.IsLoggerEnabled("Seq1"));

                EventLogManager.EventLogger("Seq1").RecordHeader("Seq1", "Sequence Started");
                EventLogManager.StopLogger("Seq1", true);
                EventLogManager.DefaultLogger.RecordHeader("Seq1", "After stop");

                Assert.False(EventLogManager.IsLoggerEnabled("Seq1"));
                Assert.Equal(new[] { "Header:Sequence Started" }, System.IO.File.ReadAllLines(filename));
                Assert.Equal(new[] { true, false }, states);
            }
            finally
            {
                EventLogManager.LoggerStateChanged -= handler;
                System.IO.File.Delete(filename);
            }
        }
    }
}
