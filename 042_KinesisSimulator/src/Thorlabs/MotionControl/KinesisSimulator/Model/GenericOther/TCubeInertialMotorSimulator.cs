using System.Runtime.InteropServices;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther
{
    /// <summary>
    /// Simulates a T-Cube inertial motor by seeding each channel's jog settings into the shared
    /// motor store and reading them back on request.
    /// </summary>
    public class TCubeInertialMotorSimulator : InertialMotorSimulator
    {
        #region Fields

        private InertialMotor _inertialMotor;

        #endregion

        #region Properties

        /// <summary>
        /// Sequential layout with Pack=1 keeps the fields back to back with no padding, so the
        /// struct's byte image stays fixed for storage under Parameter9.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack=1)]
        private struct JogParameters1
        {
            #region Fields

            /// <summary>
            /// Jog mode, either Continuous or Single step.
            /// </summary>
            public JogModes Mode;

            /// <summary>
            /// The step size.  Devices with encoders use encoder counts for the units, but devices without encoders use fixed values in
            /// ?

            /// </summary>
            public int StepSize;

            /// <summary>
            /// The step rate.  This is the number of steps per second. Devices with encoders use encoder counts for the units, but devices without encoders use fixed values in mm/Sec.
            /// </summary>
            public int StepRate;

            /// <summary>
            /// Acceleration.  This is the rate used to increase or decrease the traveling velocity of the jog.  Devices with
            /// encoders use encoder counts for the units, but devices without encoders use fixed values in mm/Sec+  
            /// </summary>
            public int Acceleration;

            #endregion
        }

        /// <summary>
        /// Holds the defaults written to every channel at initialization; later reads go to the
        /// motor store, not to this property.
        /// </summary>
        private JogParameters1 Jog { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of a TCubeInertialMotor Simulator.
        /// </summary>
        public TCubeInertialMotorSimulator(long deviceID, int deviceType, byte deviceAddress, InertialMotor inertialMotor)
            : base(deviceID, deviceType, deviceAddress, inertialMotor)
        {
            // Checked before the field is set so the simulator never exists without a motor to
            // store jog data in.
            if (inertialMotor == null)
            {
                throw new SimulatorException("inertialMotor argument is not set to an instance of an object");
            }
            _inertialMotor = inertialMotor;
            // Defaults are one step of 1000 at rate 1000 with acceleration 10000; the inline
            // comments read these as 1 mm, 1 mm/s and 10 mm/s2.
            Jog = new JogParameters1
            {
                Mode = JogModes.SingleStep,
                StepSize = 1000, //1mm
                StepRate = 1000, //1mm/s
                Acceleration = 10000 //10mm/s2
            };
        }

        #endregion

        /// <summary>
        /// Initializes the simulation.
        /// </summary>
        public override bool InitializeSimulation(long deviceID, string actuator)
        {
            base.InitializeSimulation(deviceID, actuator);
            if (_inertialMotor == null)
            {
                throw new SimulatorException("_tCubeInertialMotor member is not set to an instance of an object");
            }

            // Channel indices run from 1 to ChannelCount inclusive and are converted to channel
            // IDs before storing; a count of zero writes nothing.
            for (byte i = 1; i <= _inertialMotor.ChannelCount; i++)
            {
                byte channelID = IndextoID(i);
                // The true flag marks this as the initial write of the jog parameters for the
                // channel.
                _inertialMotor.UpdateData(channelID, DeviceConstants.SubParameters.Parameter9, Jog, true);
            }
            return true;
        }

        protected override void GetJogParameters(byte channel, out decimal acceleration, out decimal velocity, out JogModes jogMode, out decimal stepSizeFwd, out decimal stepSizeRev)
        {
            if (_inertialMotor == null)
            {
                throw new SimulatorException("_tCubeInertialMotor member is not set to an instance of an object");
            }

            // Reads the stored struct back rather than the Jog property, so values set through
            // protocol messages are what get reported.
            var parameters = _inertialMotor.RetrieveData<JogParameters1>(channel, DeviceConstants.SubParameters.Parameter9);
            // A channel that was never seeded has no value; this throws rather than returning
            // zeros.
            if (!parameters.HasValue)
            {
                throw new SimulatorException("jog parameters unavailable");
            }

            acceleration = parameters.Value.Acceleration;
            velocity = parameters.Value.StepRate;
            jogMode = parameters.Value.Mode;
            // The struct holds a single step size, so forward and reverse always report the same
            // value.
            stepSizeFwd = parameters.Value.StepSize;
            stepSizeRev = parameters.Value.StepSize;
        }
    }

}
