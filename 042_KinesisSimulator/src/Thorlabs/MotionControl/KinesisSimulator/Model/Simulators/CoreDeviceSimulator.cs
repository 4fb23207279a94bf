/*
 * Base device simulator whose lifecycle and timer hooks do nothing. UpdateStatus returns 0,
 * InitializeSimulation returns true, and AckStatus logs the acknowledged command and returns true.
 * Derived simulators such as MotherboardSimulator override these methods as needed.
 */
using System.Diagnostics.CodeAnalysis;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class CoreDeviceSimulator : SimulatorBase
    {
        public CoreDeviceSimulator(long deviceID, int deviceType, byte deviceAddress, GenericDeviceBase genericDevice) : base(deviceID, deviceType, deviceAddress, genericDevice)
        {
        }

        public override void InitializeSimulator()
        {
        }

        public override void UnitializeSimulation()
        {
        }

        protected override DeviceConstants.Getters UpdateStatus(bool initialUpdate)
        {
            return 0;
        }

        /// <summary>
        /// MotherboardSimulator calls this through base during its own setup, so a false return
        /// here makes that setup stop early.
        /// </summary>
        public virtual bool InitializeSimulation(long deviceID)
        {
            return true;
        }

        protected override void OnUpdateTimer()
        {
        }

        /// <summary>
        /// Acknowledges the status described by cmd
        /// </summary>
        /// <param name="cmd">The command that sent the ack request</param>
        public virtual bool AckStatus(DeviceConstants.Commands cmd)
        {
            // Recorded as an extended diagnostic under the message-queue category, tagged with the
            // command.
            EventLogManager.DefaultLogger.RecordDiagnosticExt(DeviceIDStr, ExtendedLoggingCatagory.MessageQueue, "Generic Device Status Ack received", Cmd(cmd));
            return true;
        }
    }
}
