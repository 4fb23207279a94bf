using System.Collections.Generic;
using Thorlabs.MotionControl.GenericNanoTrak;

namespace Thorlabs.MotionControl.GenericNanoTrakCLI
{
    public abstract partial class NanoTrakDeviceSettings
    {
        private unsafe CNanoTrakSettings* Block()
        {
            return NativeNanoTrak.Settings(*(long*)NativePtr());
        }

        public virtual unsafe GUISettings GUI
        {
            get { return new GUISettings(&Block()->GUI); }
        }

        public virtual unsafe InputSignalAmplifierSettings InputAmplifier
        {
            get { return new InputSignalAmplifierSettings(&Block()->InputAmplifier); }
        }

        public virtual unsafe TrackingSettings Tracking
        {
            get { return new TrackingSettings(&Block()->Tracking); }
        }
    }

    public partial class GUISettings
    {
        public unsafe Dictionary<string, string> PropertyList()
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            d.Add("Display Labels", _pData->labels.ToString());
            return d;
        }
    }

    public partial class InputSignalAmplifierSettings
    {
        public unsafe Dictionary<string, string> PropertyList()
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            d.Add("Low Pass Filter", Tools.Common.EnumAttribute.GetStringValue(LowPassFilter));
            return d;
        }
    }

    public partial class TrackingSettings
    {
        public Dictionary<string, string> PropertyList()
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            d.Add("User Diameter", UserDiameter.ToString());
            d.Add("Loop Gain", LoopGain.ToString());
            return d;
        }
    }
}
