using System;
using System.Xml;

using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.MiscDevice
{
    /// <summary>
    /// The collection of all shared and device specific settings 
    /// </summary>
    public class PaddleSettings : StdDeviceSettings<PaddleSettings.PaddleSettingsData>
    {
        #region Consturctor

        /// <summary>
        /// All three paddles are enabled by default.
        /// </summary>
        internal PaddleSettings()
            : base(DeviceSettingsSectionIDs.PolarizerPaddleSettings, DeviceSettingsUseType.UseEitherSettings, "Paddles",
                StdDeviceSettings<PaddleSettingsData>.ReadWriteOptions.All)
        {
            // Defaults are kept apart so that ResetSettings and Compare can use them.
            _defaults = new PaddleSettingsData()
            {
                _paddleEnableBits = PolarizerPaddleFlags.AllPaddles,
            };
            // Struct copy, so _data can change without affecting _defaults.
            _data = _defaults;
        }

        #endregion

        #region Internals

        /// <summary>
        /// Used by Clone. The defaults are rebuilt, and only the current values are copied from the
        /// source.
        /// </summary>
        internal PaddleSettings(PaddleSettings source)
            : base(DeviceSettingsSectionIDs.PolarizerPaddleSettings, DeviceSettingsUseType.UseEitherSettings, "Paddles",
                StdDeviceSettings<PaddleSettingsData>.ReadWriteOptions.All)
        {
            _defaults = new PaddleSettingsData()
            {
                _paddleEnableBits = PolarizerPaddleFlags.AllPaddles,
            };
            _data = source._data;
        }

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            if (source is PaddleSettings s)
            {
                _data = s._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new PaddleSettings(this);
        }

        #endregion

        /// <summary>
        /// Bit values 1, 2 and 4 give one bit per paddle. AllPaddles is 7, which is all three bits
        /// combined (1|2|4).
        /// </summary>
        public enum PolarizerPaddleFlags
        {
            None = 0,
            PaddleBit1 = 1,
            PaddleBit2 = 2,
            PaddleBit4 = 4,
            AllPaddles = 7,
        }

        #region Properties

        /// <summary>
        /// Gets/sets the PaddleEnableBits field which store which paddles are enabled..
        /// </summary>
        public PolarizerPaddleFlags EnabledPaddles
        {
            // Any combination of bits is accepted. For example, 5 enables paddles 1 and 3.
            get => _data._paddleEnableBits;
            set => _data._paddleEnableBits = value;
        }

        #endregion

        #region Logging

        /// <summary>
        /// Get key device unique values and put them into the supplied dictionary.
        /// This will be used in a message sent to the EventLog when certain operations occur such
        /// as device connected/disconnected/moved etc.
        /// </summary>
        /// <param name="logCollection"></param>
        /// <param name="overload"> </param>
        /// <remarks>
        /// This function should be implemented for each settings type.
        /// </remarks>
        public override void LogSettings(System.Collections.Generic.Dictionary<string, object> logCollection,
            bool overload)
        {
            if (!overload)
            {
                // The third paddle is tested with PaddleBit4, because the flags use bit values and
                // not paddle numbers.
                logCollection.AddOrReplace("Paddle1 Enable",
                    _data._paddleEnableBits.HasFlag(PolarizerPaddleFlags.PaddleBit1));
                logCollection.AddOrReplace("Paddle2 Enable",
                    _data._paddleEnableBits.HasFlag(PolarizerPaddleFlags.PaddleBit2));
                logCollection.AddOrReplace("Paddle3 Enable",
                    _data._paddleEnableBits.HasFlag(PolarizerPaddleFlags.PaddleBit4));
            }
        }

        #endregion

        #region IConfigNodeBase Functions

        /// <summary>
        /// Reads the settings from the supplied XmlElement.
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <param name="data"> </param>
        /// <param name="defaults"> </param>
        /// <returns></returns>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref PaddleSettingsData data,
            PaddleSettingsData defaults, bool overrideSettings)
        {
            var paddleSettingsElement = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (paddleSettingsElement != null)
            {
                // A missing EnabledPaddles value falls back to the default, so all paddles are
                // enabled.
                data._paddleEnableBits = ReadValue(paddleSettingsElement, "EnabledPaddles", defaults._paddleEnableBits);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the settings into the supplied Xml element.
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <param name="data"> </param>
        /// <param name="defaults"> </param>
        /// <param name="overrideSettings"> </param>
        /// <returns></returns>
        protected internal override void WriteSettings(XmlElement xmlElement, PaddleSettingsData data,
            PaddleSettingsData defaults, bool overrideSettings)
        {
            var paddleSettingsElement = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (paddleSettingsElement != null)
            {
                WriteValue(paddleSettingsElement, "EnabledPaddles", data._paddleEnableBits, defaults._paddleEnableBits, 4);
            }
        }

        /// <summary>
        /// Restores all paddles to enabled.
        /// </summary>
        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        protected internal override bool Compare(PaddleSettingsData data, PaddleSettingsData defaults)
        {
            return data.Equals(defaults);
        }

        internal PaddleSettingsData Data()
        {
            return _data;
        }

        #endregion

        #region Member Variables

        public struct PaddleSettingsData
        {
            public PolarizerPaddleFlags _paddleEnableBits;
        }

        #endregion
    }
}
