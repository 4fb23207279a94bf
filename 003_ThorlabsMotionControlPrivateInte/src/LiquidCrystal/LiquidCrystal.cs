namespace Thorlabs.MotionControl.PrivateInternal.LiquidCrystal
{
    public class LiquidCrystal
    {
        /// <summary>The possible presets</summary>
        public enum Presets : ushort
        {
            /// <summary>The preset1</summary>
            Preset1 = 0x01,

            /// <summary>The preset2</summary>
            Preset2 = 0x02,
        }
    }
}
