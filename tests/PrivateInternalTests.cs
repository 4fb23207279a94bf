/*
 * Checks how settings sections persist to XML: each section writes child elements under a root and
 * reads them back into a fresh section, with defaults filling anything missing or unreadable. The
 * JogSettings tests pin down four rules: values at their default are not written, a section wholly
 * at defaults removes its element, a missing section resets to defaults, and Clone, Copy and
 * MergeSettings move values between sections. The remaining tests run the same round trip on
 * tracking, motor collection, analog monitor and notch settings. They include override reads, a
 * lookup table build and a culture that uses a comma as the decimal separator.
 */
using System.Globalization;
using System.Xml;
using Thorlabs.MotionControl.DeviceManagerCLI.IOConfig;
using Thorlabs.MotionControl.DeviceManagerCLI.Settings;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.PrivateInternal.Motor;
using Thorlabs.MotionControl.PrivateInternal.NanoTrak;
using Thorlabs.MotionControl.PrivateInternal.Piezo;
using Thorlabs.MotionControl.PrivateInternal.Settings;
using Xunit;

namespace MotionControl.Tests
{
    public class PrivateInternalTests
    {
        /// <summary>
        /// An empty DeviceSettings root. Each section writes its own named child under it and looks
        /// for that child there on read.
        /// </summary>
        private static XmlElement NewRoot()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<DeviceSettings />");
            return doc.DocumentElement;
        }

        [Fact]
        public void JogSettings_WrittenToXml_ReadBackIntoNewSection()
        {
            var root = NewRoot();
            var jog = new JogSettings { JogStepSize = 1.25m, JogMaxVel = 3m, JogMode = JogSettings.MOT_ExtJogModes.MOT_ContinuousHeld };
            jog.WriteSettings(root);

            // The step size is written as 1.25 with a dot. JogAccn is left out because it was
            // never changed from its default.
            Assert.Equal("1.25", root.SelectSingleNode("Jog/JogStepSize").InnerText);
            Assert.Null(root.SelectSingleNode("Jog/JogAccn"));

            // A fresh section reads back the three written values and takes JogAccn's default of 2
            // for the element that was not written.
            var read = new JogSettings();
            read.ReadSettings(root);
            Assert.Equal(1.25m, read.JogStepSize);
            Assert.Equal(3m, read.JogMaxVel);
            Assert.Equal(2m, read.JogAccn);
            Assert.Equal(JogSettings.MOT_ExtJogModes.MOT_ContinuousHeld, read.JogMode);
        }

        [Fact]
        public void WriteSettings_SectionBackAtDefaults_RemovesElement()
        {
            var root = NewRoot();
            var jog = new JogSettings { JogStepSize = 1m };
            jog.WriteSettings(root);
            Assert.NotNull(root.SelectSingleNode("Jog"));

            // 0.5 is the default step size. With every value back at default, the next write
            // removes the Jog element rather than leaving an empty one.
            jog.JogStepSize = 0.5m;
            jog.WriteSettings(root);
            Assert.Null(root.SelectSingleNode("Jog"));
        }

        [Fact]
        public void ReadSettings_MissingSection_ResetsToDefaults()
        {
            var jog = new JogSettings { JogStepSize = 7m };
            // A root with no Jog child resets the step size from 7 to its default of 0.5 rather
            // than keeping what the section held.
            jog.ReadSettings(NewRoot());
            Assert.Equal(0.5m, jog.JogStepSize);
        }

        [Fact]
        public void ReadSettings_UnparsableValue_FallsBackToDefault()
        {
            var root = NewRoot();
            // Each element parses on its own: abc falls back to the 0.5 default while the 4.5
            // beside it is still taken.
            root.InnerXml = "<Jog><JogStepSize>abc</JogStepSize><JogMaxVel>4.5</JogMaxVel></Jog>";
            var jog = new JogSettings();
            jog.ReadSettings(root);
            Assert.Equal(0.5m, jog.JogStepSize);
            Assert.Equal(4.5m, jog.JogMaxVel);
        }

        [Fact]
        public void Clone_IsIndependent_AndCopyTakesSourceValues()
        {
            var jog = new JogSettings { JogMaxVel = 9m };
            var clone = (JogSettings)jog.Clone();
            // Editing the clone leaves the original at 9. Copy then pulls the clone's 1.5 into the
            // original.
            clone.JogMaxVel = 1.5m;
            Assert.Equal(9m, jog.JogMaxVel);

            jog.Copy(clone);
            Assert.Equal(1.5m, jog.JogMaxVel);
        }

        [Fact]
        public void MergeLoadedSettings_EitherSection_FollowsOption()
        {
            var section = new JogSettings { JogAccn = 5m };
            var source = new JogSettings { JogAccn = 6m };

            // With UseFileSettings the loaded source wins, so the section's 5 becomes 6.
            section.MergeSettings(source, DeviceSettingsSectionBase.DeviceSettingsUseOptionType.UseFileSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            Assert.Equal(6m, section.JogAccn);

            section.JogAccn = 5m;
            // With UseDeviceSettings the value moves the other way: the section's 5 is written
            // into the source, which held 6.
            section.MergeSettings(source, DeviceSettingsSectionBase.DeviceSettingsUseOptionType.UseDeviceSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            Assert.Equal(5m, source.JogAccn);
        }

        [Fact]
        public void TrackingSettings_PhaseCompensationLeftAtDefault_ReadsBackTheDefault()
        {
            var root = NewRoot();
            // Writer and reader are built with the same TIA range. LoopGain is the only value set
            // away from its default.
            var tracking = new TrackingSettings(TrackingSettings.NT_TIARange.NT_TIARange1_3nA) { LoopGain = 700 };
            tracking.WriteSettings(root);

            var read = new TrackingSettings(TrackingSettings.NT_TIARange.NT_TIARange1_3nA);
            read.ReadSettings(root);
            Assert.Equal(700, read.LoopGain);
            // Neither phase compensation was set, so both read back as -29.25.
            Assert.Equal(-29.25m, read.HorzPhaseCompensation);
            Assert.Equal(-29.25m, read.VertPhaseCompensation);
        }

        [Fact]
        public void TrackingOverride_OmittingLoopGain_KeepsTheLoadedLoopGain()
        {
            var root = NewRoot();
            // The file holds only TrackThreshold = 2. LoopGain was at its default and so was not
            // written.
            new TrackingSettings(TrackingSettings.NT_TIARange.NT_TIARange1_3nA) { TrackThreshold = 2m }.WriteSettings(root);

            var tracking = new TrackingSettings(TrackingSettings.NT_TIARange.NT_TIARange1_3nA) { LoopGain = 700 };
            // The override read takes the threshold from the file and leaves LoopGain at 700
            // instead of resetting it to default.
            tracking.ReadOverrideSettings(root);
            Assert.Equal(2m, tracking.TrackThreshold);
            Assert.Equal(700, tracking.LoopGain);
        }

        [Fact]
        public void TrackingLut_UnitStartingAbove3nA_BuildsFromItsDefaultTable()
        {
            var tracking = new TrackingSettings(TrackingSettings.NT_TIARange.NT_TIARange3_30nA);
            // A 16-entry table, indexed by the TIA range value minus one.
            var lut = new TrackingSettings.NT_CircleDiameterLUT { LUTdiameter = new ushort[16] };

            tracking.ToCircleDiameterLUT(ref lut);
            // The section's own range slot is filled from its default table (18), while the 1–3 nA
            // slot stays 0.
            Assert.Equal(18, lut.LUTdiameter[(int)TrackingSettings.NT_TIARange.NT_TIARange3_30nA - 1]);
            Assert.Equal(0, lut.LUTdiameter[(int)TrackingSettings.NT_TIARange.NT_TIARange1_3nA - 1]);
        }

        [Fact]
        public void MotorSettings_FullWrite_KeepsLedAndDriveArraySettings()
        {
            var root = NewRoot();
            var motor = new DCMotorSettingsCollection(new DeviceSettingsDetails("test"));
            // One non-device setting and one drive array value are changed, so the full write must
            // carry both kinds of section through the collection.
            motor.NonDeviceSettings().FlashLEDIdent = false;
            motor.DriveArraySettings().Velocities = new[] { 0.1m, 0.2m, 0.3m, 0.4m };
            motor.WriteSettings(root);

            var read = new DCMotorSettingsCollection(new DeviceSettingsDetails("test"));
            read.ReadSettings(root);
            Assert.False(read.NonDeviceSettings().FlashLEDIdent);
            Assert.Equal(new[] { 0.1m, 0.2m, 0.3m, 0.4m }, read.DriveArraySettings().Velocities);
        }

        [Fact]
        public void AnalogMonitorArray_SetThroughItsWrapper_IsWrittenAndReadBack()
        {
            var root = NewRoot();
            var monitors = new AnalogMonitorConfigSettingsArray(2);
            // The values are set through the configuration wrapper, which writes into monitors.
            // The write below then persists them.
            new AnalogMonitorConfigurationSettingsArray(monitors).SetData(new[]
            {
                new AnalogMonitorConfigurationSet(0, 1, AnalogMonitorVariableTypes.PositionError, 5, 0),
                new AnalogMonitorConfigurationSet(1, 2, AnalogMonitorVariableTypes.PositionError, 7, 0),
            });
            monitors.WriteSettings(root);

            var read = new AnalogMonitorConfigSettingsArray(2);
            read.ReadSettings(root);
            // Entry 1 is read back with its scale of 7 and its motor channel 2.
            Assert.Equal(7u, read.GetData(1).Scale);
            Assert.Equal(2, read.GetData(1).MotorChannelNo);
        }

        [Fact]
        public void NotchOverride_WrittenWhereCommaIsTheDecimalSeparator_ReadsBackTheSameValue()
        {
            var culture = CultureInfo.CurrentCulture;
            try
            {
                // de-DE uses a comma as the decimal separator. Reading back 1.5 shows that the
                // write and the read agree on the number format whatever the culture.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                var root = NewRoot();
                var notch = new NotchParamsSettings { Filter1Q = 1.5f };
                // The override is written against a default section as its baseline, so Filter1Q
                // is the value that differs from it.
                notch.WriteOverrideSettings(root, new NotchParamsSettings());

                var read = new NotchParamsSettings();
                read.ReadOverrideSettings(root);
                Assert.Equal(1.5f, read.Filter1Q);
            }
            finally
            {
                // The current thread's culture is restored so later tests on this thread keep the
                // original.
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
