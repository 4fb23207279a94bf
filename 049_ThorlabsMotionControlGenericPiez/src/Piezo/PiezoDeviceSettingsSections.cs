namespace Thorlabs.MotionControl.GenericPiezoCLI.Piezo
{
    using Thorlabs.MotionControl.GenericPiezo;
    using Thorlabs.MotionControl.GenericPiezoCLI.Settings;

    public abstract unsafe partial class PiezoDeviceSettings : IFeedbackLoopDeviceSettings, IInputSourceDeviceSettings, IVoltageRangeDeviceSettings
    {
        /// <summary>
        /// The native settings block; each section reads and writes its part of it in place.
        /// </summary>
        public CPiezoSettings* NativePtr()
        {
            return NativePiezo.Settings(*(long*)_nativePtr.Ptr());
        }

        public virtual ControlSettings Control
        {
            get { return new ControlSettings(&NativePtr()->Control); }
        }

        public virtual DisplaySettings Display
        {
            get { return new DisplaySettings(&NativePtr()->Display); }
        }

        public virtual FeedbackLoopSettings FeedbackLoop
        {
            get { return new FeedbackLoopSettings(&NativePtr()->FeedbackLoop); }
        }

        public virtual InputSourceSettings InputSource
        {
            get { return new InputSourceSettings(&NativePtr()->InputSource); }
        }

        public virtual OutputVoltageRangeSettings OutputVoltageRange
        {
            get { return new OutputVoltageRangeSettings(&NativePtr()->OutputVoltageRange); }
        }
    }
}
