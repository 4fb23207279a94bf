namespace Thorlabs.MotionControl.GenericPiezoCLI.Piezo
{
    using Thorlabs.MotionControl.GenericPiezo;
    using Thorlabs.MotionControl.GenericPiezoCLI.Settings;

    public abstract unsafe partial class PiezoDeviceSettings : IFeedbackLoopDeviceSettings, IInputSourceDeviceSettings, IVoltageRangeDeviceSettings
    {
        private int _internalVersion;

        /// <summary>
        /// A native settings block carries no stored details: it is neither custom nor uploaded
        /// but the default, and its edit count is kept here.
        /// </summary>
        public override bool IsCustomSettings
        {
            get { return false; }
        }

        public override bool IsUploadedSettings
        {
            get { return false; }
        }

        public override bool IsDefaultSettings
        {
            get { return true; }
        }

        public override int InternalVersion
        {
            get { return _internalVersion; }
            set { _internalVersion = value; }
        }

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
