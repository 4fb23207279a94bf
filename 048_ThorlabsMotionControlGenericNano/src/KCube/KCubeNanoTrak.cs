using Thorlabs.MotionControl.GenericNanoTrakCLI.ControlParameters;

namespace Thorlabs.MotionControl.GenericNanoTrakCLI.KCube
{
    /// <summary>
    /// The status of a K-Cube NanoTrak.
    /// </summary>
    public class KCubeNanoTrakStatus : NanoTrakStatusBase
    {
        private readonly uint _status;
        private readonly TIAReading _reading;
        private readonly HVPosition _circlePosition;
        private readonly double _circleDiameter;
        private readonly bool _valid;

        public KCubeNanoTrakStatus()
        {
        }

        /// <summary>
        /// A status as the device reports it; it counts as valid.
        /// </summary>
        public KCubeNanoTrakStatus(uint status, TIAReading reading, HVPosition circlePosition, double circleDiameter)
        {
            _status = status;
            _reading = reading;
            _circlePosition = circlePosition;
            _circleDiameter = circleDiameter;
            _valid = true;
        }

        protected override uint StatusBits => _status;

        protected override TIAReading TIAReading => _reading;

        protected override HVPosition Position => _circlePosition;

        protected override double Diameter => _circleDiameter;

        protected override bool IsValid => _valid;
    }

    /// <summary>
    /// The settings of a K-Cube NanoTrak.
    /// </summary>
    public abstract partial class KCubeNanoTrakDeviceSettings : NanoTrakDeviceSettings
    {
        protected unsafe KCubeNanoTrakDeviceSettings(System.IntPtr ptr, sbyte* name) : base(ptr, name)
        {
        }
    }

    /// <summary>
    /// A K-Cube NanoTrak: its TIA ranges and its settings are those of the K-Cube.
    /// </summary>
    public interface IGenericKCubeNanoTrak : IGenericNanoTrakBase<KCubeNanoTrakStatus>
    {
        void SetTIARange(KTIARangeParameters.KTIARange range);

        KTIARangeParameters.KTIARange GetTIArange();

        KTIARangeParameters GetTIArangeParams();

        KCubeNanoTrakDeviceSettings NanoTrakDeviceSettings { get; }
    }
}
