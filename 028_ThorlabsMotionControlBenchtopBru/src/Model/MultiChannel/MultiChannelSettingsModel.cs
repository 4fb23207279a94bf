/*
 * Builds everything a multi-channel settings dialog needs from a device model. It creates one
 * `ChannelModel` per active channel and collects each channel's length limits, keyed by channel
 * number. Those limits feed a motherboard settings view model. That view model is built only when
 * the motherboard configuration is a `BBD30XMotherboardConfiguration`; otherwise `Motherboard`
 * stays null.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.Benchtop.BrushlessMotorCLI;
using Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.Models;

namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.Model.MultiChannel
{
    public class MultiChannelSettingsModel
    {
        #region Fields

        private readonly ViewModels.Motherboard.SettingsViewModel _motherboard;
        private IList<ChannelModel> _channels;

        #endregion Fields

        #region Constructors

        public MultiChannelSettingsModel(MultiChannelDeviceModel mcvm)
        {
            var motherboardLimits = new Dictionary<int, DevicePhysicalInfoModel>();

            _channels = new List<ChannelModel>();

            // Each active channel is cast to `BenchtopBrushlessBaseViewModel`. Channel numbers
            // must be distinct, since `Dictionary.Add` throws `ArgumentException` on a duplicate
            // key.
            foreach (var brushlessViewModel in mcvm.ActiveChannels)
            {
                var channelPhysicalInfo = GetChannelPhysicalInfo(brushlessViewModel.MotorMoveSettings.AdvancedMotorLimits);
                var brushless = brushlessViewModel as BenchtopBrushlessBaseViewModel;
                // The same `MotorModel` fills two constructor parameters, and the BBD303 flag is
                // taken from the motherboard.
                var channelSettings = new BBD30XSettingsViewModel(brushlessViewModel.MotorMoveSettings, brushless.MotorModel, brushless.MotorModel, brushless, mcvm.MotherBoard.IsBBD303Variant);
                _channels.Add(new ChannelModel(channelSettings, brushless));
                motherboardLimits.Add(brushless.Channel, channelPhysicalInfo);
            }

            var config = mcvm.MotherBoard.Configuration as BBD30XMotherboardConfiguration;
            if (config != null)
            {
                _motherboard = new ViewModels.Motherboard.SettingsViewModel(config, motherboardLimits, mcvm.MotherBoard.IsBBD303Variant);
            }
        }

        private DevicePhysicalInfoModel GetChannelPhysicalInfo(Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor.AdvancedMotorLimits advancedMotorLimits)
        {
            // Converting a real length of one, with the acceleration flag off, gives device units
            // per real unit. For example, if one real unit maps to 20000 device units, the ratio
            // is 20000.
            const decimal CONVERSION_VELOCITY_RAMP = decimal.One;
            const bool ACCELERATION = false; 

            var channelPhysicalInfo = new DevicePhysicalInfoModel()
            {
                MaxValue = advancedMotorLimits.LengthMaximum,
                MinValue = advancedMotorLimits.LengthMinimum,
                RealToDeviceUnitRatio = advancedMotorLimits.RealToDeviceUnit(CONVERSION_VELOCITY_RAMP, GenericMotorCLI.DeviceUnitConverter.UnitType.Length, ACCELERATION),
                Units = advancedMotorLimits.LengthUnits,
            };

            return channelPhysicalInfo;
        }

        #endregion Constructors

        #region Properties

        internal IList<ChannelModel> Channels
        {
            get { return _channels; }
        }

        internal ViewModels.Motherboard.SettingsViewModel Motherboard
        {
            get { return _motherboard; }
        }

        #endregion Properties
    }
}
