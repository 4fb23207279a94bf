/*
 * Drives one temperature controller channel of a simulator. The simulator's status updates become
 * the set and actual temperatures and the channel name. A typed new set temperature is sent as the
 * target output only when the command runs. Temperatures travel as integers in hundredths and are
 * shown as decimals. Initialize fetches the simulator for this channel's bay address and
 * subscribes to its updates.
 */
namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels
{
	using System;
	using System.Windows;
	using System.Windows.Input;

	using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
	using Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther;
	using Thorlabs.MotionControl.Tools.Common;
	using Thorlabs.MotionControl.Tools.WPF;

	public class GenericTECViewModel : GenericChannelViewModel
    {
        private readonly GenericTECDevice _tec;
        private TECSimulator _simulator;
        private readonly byte _channelAddress;
        private decimal _setTemperature;
        private decimal _newSetTemperature;
        private decimal _actualTemperature;

        public GenericTECViewModel(GenericTECDevice device, byte bayAddress, string channelName)
            : base(device, bayAddress, channelName)
        {
            _tec = device;
            _channelAddress = bayAddress;
        }

        #region ICommand Methods

        ICommand _getSetTemperatureCommand;
        public ICommand ClickSetTemperatureCommand
        {
            get
            {
                if (_getSetTemperatureCommand == null)
                {
                    _getSetTemperatureCommand = new RelayCommand(DoSetTemperature);
                }
                return _getSetTemperatureCommand;
            }
        }

        #endregion

        public override void Initialize()
        {
            // The simulator is chosen per channel, using the bay address given to the constructor.
            _simulator = _tec.GetSimulator(_channelAddress);
            _simulator.StatusUpdated += GenericTECViewModel_StatusUpdated;
        }

        void GenericTECViewModel_StatusUpdated(TECStatus status, System.Collections.Generic.List<RampedOutputSimulator.SimulationData> data)
		{
			if (Application.Current == null)
			{
				return;
			}

			Application.Current.Dispatcher.BeginInvoke(new Action(() =>
		    {
		        // Raw values are cast to decimal and divided by 100, so 2537 shows as 25.37.
		        SetTemperature = ((decimal)status.SetTemperature / 100);
		        ActualTemperature = ((decimal) status.ActualTemperature / 100);
		        // On every update the channel name is replaced by the string value attached to the
		        // reported device type.
		        ChannelName = EnumAttribute.GetStringValue(status.DeviceType);
		    }));
		}

        #region Properties

        public decimal SetTemperature
        {
            get { return _setTemperature; }
            set
            {
                _setTemperature = value;
                RaisePropertyChanged(() => SetTemperature);
            }
        }
        
        public decimal NewSetTemperature
        {
            get { return _newSetTemperature; }
            set
            {
                _newSetTemperature = value;
                RaisePropertyChanged(() => NewSetTemperature);
            }
        }
        #endregion


        private void DoSetTemperature()
        {
            // The value is multiplied by 100 and then cast to short. For example, 25.376 becomes
            // 2537.6, and the cast drops the fraction to give 2537. Values whose scaled result
            // falls outside short's range, such as above 327.67, throw an OverflowException.
            _simulator.SetTargetOutput((short)(_newSetTemperature * 100));
        }

        public decimal ActualTemperature
        {
            get { return _actualTemperature; }
            set
            {
                _actualTemperature = value;
                RaisePropertyChanged(() => ActualTemperature);
            }
        }
    }
}
