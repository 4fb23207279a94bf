// ReSharper disable once CheckNamespace
namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels
{
	using System;
	using System.Windows;
	using System.Windows.Input;

	using Thorlabs.MotionControl.KinesisSimulator.Model;
	using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
	using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;
	using Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther;
	using Thorlabs.MotionControl.Tools.WPF;

	/// <summary>
	/// Mirrors a polarizer simulator's position into a bindable property and turns two jog buttons
	/// into jog requests on the device. Uninitialize unsubscribes through the simulator that
	/// Initialize fetched, so Initialize has to run first.
	/// </summary>
	public class GenericPolarizerViewModel : GenericChannelViewModel
	{
		private readonly Polarizer _polarizer;
		private PolarizerSimulator _simulator;
		private readonly byte _channelAddress;

		private ICommand _getJogForwardCommand;
		private ICommand _getJogBackCommand;

		public GenericPolarizerViewModel(Polarizer device, byte bayAddress, string channelName, string actuatorName )
			: base(device, bayAddress, channelName)
		{
			_channelAddress = bayAddress;
			_polarizer = device;
		}


		public override void Initialize()
		{
			// The simulator is fetched here rather than in the constructor, so the subscription
			// belongs to the Initialize and Uninitialize pair.
			_simulator = _polarizer.GetSimulator();
			_simulator.StatusUpdated += GenericMotorViewModel_StatusUpdated;
		}

		/// <summary>
		/// The update is posted with BeginInvoke, so it runs later on the UI thread where the
		/// Position change notification reaches bound controls. When no WPF Application exists, the
		/// update is dropped.
		/// </summary>
		void GenericMotorViewModel_StatusUpdated(PolarizerStatus status)
		{
			if (Application.Current == null)
			{
				return;
			}

			Application.Current.Dispatcher.BeginInvoke(new Action(() =>
			{
				// Only channel 1's position is shown, whatever bay address this view model was
				// built with.
				Position = status.GetChannelStatus(1).Position;
			}));
		}

		public override void Uninitialize()
		{
			_simulator.StatusUpdated -= GenericMotorViewModel_StatusUpdated;
		}

		private int _position;
		public int Position
		{
			get { return _position; }
			set { _position = value; RaisePropertyChanged(() => Position); }
		}

		#region Icommand for moving

		public ICommand ClickJog1Command
		{
			get
			{
				// Each command is created once, on first read, and the same instance is returned
				// from then on.
				if (_getJogForwardCommand == null)
				{
					_getJogForwardCommand = new RelayCommand(Jog1);
				}
				return _getJogForwardCommand;
			}
		}

		public ICommand ClickJog2Command
		{
			get
			{
				if (_getJogBackCommand == null)
				{
					_getJogBackCommand = new RelayCommand(Jog2);
				}
				return _getJogBackCommand;
			}
		}

		#endregion Icommand for moving

		#region Screen Responses
		/// <summary>
		/// Jog1 jogs in reverse and Jog2 jogs forwards.
		/// </summary>
		private void Jog1()
		{
			if (_polarizer != null)
			{
                _polarizer.Jog(MoveSimulator.Directions.Reverse);
			}
		}

		private void Jog2()
		{
			if (_polarizer != null)
			{
                _polarizer.Jog(MoveSimulator.Directions.Forwards);
			}
		}
		#endregion Screen Responses
	}
}
