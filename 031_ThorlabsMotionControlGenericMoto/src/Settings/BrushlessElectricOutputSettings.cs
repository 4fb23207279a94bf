/*
 * Exposes a brushless drive's electric output limits in two forms: as raw integers and as a
 * percentage of short.MaxValue. Each raw property passes straight through to _internal. Each
 * matching Unit property divides by _pcFactor and rounds to three decimal places. Each Unit setter
 * sends the percentage to ToInt with _pcFactor and the short range as bounds.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.PrivateInternal.Motor;
using Thorlabs.MotionControl.PrivateInternal.Motor.Brushless;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    public class BrushlessElectricOutputSettings : DeviceSettingsSectionBase
    {
        #region Fields
        private decimal _pcFactor;
        private PrivateInternal.Motor.BrushlessElectricOutputSettings _internal;
        #endregion

        #region Constructor
        internal BrushlessElectricOutputSettings(PrivateInternal.Motor.BrushlessElectricOutputSettings settings)
            : base(settings.UseType)
        {
            // The factor comes to 32767 / 100 = 327.67 raw counts per percent.
            var offset = short.MaxValue;
            var range = 100; //range of %
            // The cast to decimal comes before the division. Without it, integer division would
            // give 327 and skew every conversion.
            _pcFactor = (decimal)offset/range;

            this._internal = settings;
        }
        #endregion

        #region Properties
        public int ContinuousCurrentLimit
        {
            get { return this._internal.ContinuousCurrentLimit; }
            set { this._internal.ContinuousCurrentLimit = value; }  
        }

        public decimal ContinuousCurrentLimitUnit
        {
            // Worked example: a raw value of 16384 divided by 327.67 is 50.001526…, which rounds
            // to 50.002. A raw 32767 gives 100.000, and ties round away from zero.
            get { return Decimal.Round((decimal)this._internal.ContinuousCurrentLimit / _pcFactor,3,MidpointRounding.AwayFromZero); }
            // The percentage goes to ToInt together with the factor and the short bounds, so it is
            // converted back on the same 327.67 scale the getter uses.
            set { this._internal.ContinuousCurrentLimit = value.ToInt(_pcFactor, short.MinValue, short.MaxValue); }  
        }

        public int ExcessEnergyLimit
        {
            get { return this._internal.ExcessEnergyLimit; }
            set { this._internal.ExcessEnergyLimit = value; }   
        }

        public decimal ExcessEnergyLimitUnit
        {
            get { return Decimal.Round((decimal)this._internal.ExcessEnergyLimit / _pcFactor,3,MidpointRounding.AwayFromZero); }
            set { this._internal.ExcessEnergyLimit = value.ToInt(_pcFactor, short.MinValue, short.MaxValue); }   
        }

        public int MotorSignalBias
        {
            get { return this._internal.MotorSignalBias; }
            set { this._internal.MotorSignalBias = value; }  
        }

        public decimal MotorSignalBiasUnit
        {
            get { return Decimal.Round((decimal)this._internal.MotorSignalBias / _pcFactor,3,MidpointRounding.AwayFromZero); }
            set { this._internal.MotorSignalBias = value.ToInt(_pcFactor, short.MinValue, short.MaxValue); }  
        }

        public int MotorSignalLimit
        {
            get { return this._internal.MotorSignalLimit; }
            set { this._internal.MotorSignalLimit = value; }  
        }

        public decimal MotorSignalLimitUnit
        {
            get { return Decimal.Round((decimal)this._internal.MotorSignalLimit / _pcFactor,3,MidpointRounding.AwayFromZero); }
            set { this._internal.MotorSignalLimit = value.ToInt(_pcFactor, short.MinValue, short.MaxValue); }  
        }
        #endregion

        #region Public Methods
        public override Dictionary<String,Object> PropertyList(){return this._internal.PropertyList();}
        #endregion
    }
}
