using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using _Internal = Thorlabs.MotionControl.PrivateInternal.Motor.PotentiometerSettings;

namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    /// <summary>
    /// A class representing piezoelectric potentiometer device settings.
    /// </summary>
    public class PotentiometerSettings : Thorlabs.MotionControl.DeviceManagerCLI.DeviceSettingsSectionBase
    {
        /// <summary>
        /// Every getter and setter reads or writes this object directly, so changes made through
        /// the wrapper land in the underlying settings and are not held in a copy.
        /// </summary>
        private Thorlabs.MotionControl.PrivateInternal.Motor.PotentiometerSettings _internal;
        private PositionsIndexer _positionIndexer;
        private VelocityUnitIndexer _velocityUnitIndexer;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="PotentiometerSettings"/> class.
        /// </summary>
        /// <param name="settings">The internal settings.</param>
        public PotentiometerSettings(_Internal settings) : base( settings.UseType )
        {
            _internal = settings;
            // Both indexers are built once and keep a reference to this instance, so the Positions
            // and VelocityUnit properties always return the same indexer objects.
            _positionIndexer = new PositionsIndexer(this);
            _velocityUnitIndexer = new VelocityUnitIndexer(this);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the speed and jog size can be controlled via the front panel controls.
        /// </summary>
        /// <value>
        ///   <c>true</c> if fp controls; otherwise, <c>false</c>.
        /// </value>
        public bool FPControls
        {
            // U1 marshals the bool as a single byte across the managed/native boundary; the setter
            // below carries the same attribute so both directions match.
            [return: MarshalAs( UnmanagedType.U1)]
            get { return _internal.FPControls; }
            [param: MarshalAs( UnmanagedType.U1)]
            set { _internal.FPControls = value; }
        }

        /// <summary>
        /// Gets the indexer for setting or getting the positions of the buttons.
        /// </summary>
        /// <value>
        /// Indexer for the device positions.
        /// </value>
        public PositionsIndexer Positions
        {
            get { return _positionIndexer; }
        } 

        /// <summary>
        /// Gets the indexer for setting or getting a potentiometer's velocity unit.
        /// </summary>
        /// <value>
        /// Indexer for the velocity value
        /// </value>
        public VelocityUnitIndexer VelocityUnit
        {
            get { return _velocityUnitIndexer; }
        }

        /// <summary>
        /// Gets the basic properties for this setting.
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, Object> PropertyList()
        {
            // The property list comes straight from the underlying settings, so it shows the
            // current values, including any set through this wrapper.
            return _internal.PropertyList();
        }

        /// <summary>
        /// Indexer to access a buttons's position
        /// </summary>
        public class PositionsIndexer
        {
            /// <summary>
            /// Holds the owning settings so it can reach its private _internal field, which a
            /// nested class is allowed to do.
            /// </summary>
            private PotentiometerSettings _settings;

            /// <summary>
            /// Initializes a new instance of the <see cref="PositionsIndexer"/> class.
            /// </summary>
            /// <param name="settings">The settings.</param>
            public PositionsIndexer(PotentiometerSettings settings)
            {
                _settings = settings;
            }

            /// <summary>
            /// Indexer to access a buttons's position
            /// </summary>
            /// <param name="index">Index representing the button.</param>
            /// <returns></returns>
            public Int32 this[Int32 index]
            {
                // The index is passed through unchecked, so any range checking is left to GetWnd
                // and SetWnd.
                get { return _settings._internal.GetWnd(index); }
                set { _settings._internal.SetWnd(index, value); }
            }
        }


        /// <summary>
        /// Indexer to access a buttons's velocity
        /// </summary>
        public class VelocityUnitIndexer
        {
            private PotentiometerSettings _settings;

            /// <summary>
            /// Initializes a new instance of the <see cref="VelocityUnitIndexer"/> class.
            /// </summary>
            /// <param name="settings">The settings.</param>
            public VelocityUnitIndexer(PotentiometerSettings settings)
            {
                _settings = settings;
            }

            /// <summary>
            /// Indexer the velocity related to the button selected.
            /// </summary>
            /// <param name="index">Index representing the button.</param>
            /// <returns></returns>
            public Decimal this[Int32 index]
            {
                // The decimal value is passed through with no conversion or range check, so the
                // underlying settings decide its units and valid buttons.
                get { return _settings._internal.GetVelocity(index); }
                set { _settings._internal.SetVelocity(index, value); }
            }
        }
    }
}
