/*
 * Exposes one channel of a TCube inertial motor controller as a UI device model, forwarding
 * zeroing, moves, stops, jogs and parameter reads and writes to the shared controller with this
 * instance's fixed channel. Most operations first run a base-class verify step and catch
 * DeviceException, reporting it instead of rethrowing. Getters that fail in this way return null.
 * Static helpers keep one bit per channel in an integer display mask. CanMove looks at the status
 * of every channel on the controller, not just this one.
 */
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.TCube.InertialMotorCLI;
using InertialMotorStatus = Thorlabs.MotionControl.TCube.InertialMotorCLI.InertialMotorStatus;

namespace Thorlabs.MotionControl.TCube.InertialMotorUI.Model
{
    public class InertialMotorChannel : GenericDeviceModel
    {
  
        private readonly TCubeInertialMotor _inertialMotor;
        private readonly InertialMotorStatus.MotorChannels _channel;

        /// <summary>
        /// One bit per channel: Channel1 is bit 0 (0x0001) up to Channel4 at bit 3 (0x0008).
        /// </summary>
        private static readonly Dictionary<InertialMotorStatus.MotorChannels, int> _orMasks = new Dictionary
        <InertialMotorStatus.MotorChannels, int>
        {
            {InertialMotorStatus.MotorChannels.Channel1, 0x0001},
            {InertialMotorStatus.MotorChannels.Channel2, 0x0002},
            {InertialMotorStatus.MotorChannels.Channel3, 0x0004},
            {InertialMotorStatus.MotorChannels.Channel4, 0x0008}
        };

        /// <summary>
        /// Each value is the low four bits with that channel's bit cleared. For example, Channel2
        /// maps to 0x000D, which is binary 1101.
        /// </summary>
        private static readonly Dictionary<InertialMotorStatus.MotorChannels, int> _andMasks = new Dictionary
        <InertialMotorStatus.MotorChannels, int>
        {
            {InertialMotorStatus.MotorChannels.Channel1, 0x000E},
            {InertialMotorStatus.MotorChannels.Channel2, 0x000D},
            {InertialMotorStatus.MotorChannels.Channel3, 0x000B},
            {InertialMotorStatus.MotorChannels.Channel4, 0x0007}
        };

        /// <summary>
        /// Setting ORs in the channel bit and clearing ANDs with the four-bit complement, so
        /// clearing also drops any bits above bit 3. Example: mask 0x0005 with Channel2 on gives
        /// 0x0007, and with Channel1 off gives 0x0005 &amp; 0x000E = 0x0004. A channel missing from
        /// the tables makes the dictionary indexer throw KeyNotFoundException.
        /// </summary>
        public static int SetDisplayMask(int mask, InertialMotorStatus.MotorChannels channel, bool state)
        {
            if (state)
                return mask | _orMasks[channel];
            return mask & _andMasks[channel];
        }

        /// <summary>
        /// Tests only this channel's bit and ignores the others. For example, 0x0004 reports
        /// Channel3 as set and Channel1 as not set.
        /// </summary>
        public static bool IsSetDisplayMask(int mask, InertialMotorStatus.MotorChannels channel)
        {
            return (mask & _orMasks[channel]) != 0;
        }

        public InertialMotorChannel(TCubeInertialMotor inertialMotor, InertialMotorStatus.MotorChannels channel)
        {
            _inertialMotor = inertialMotor;
            _channel = channel;
        }

        public TCubeInertialMotor InertialMotor
        {
            get { return _inertialMotor; }
        }

	    /// <summary>
	    /// A DeviceException from the connection check or the controller call is reported, not
	    /// propagated to the caller.
	    /// </summary>
	    public void ZeroPosition()
	    {
		    try
		    {
			    VerifyDeviceConnected(GetCurrentMethod());

			    _inertialMotor.SetPositionAs(_channel, 0);
		    }
		    catch (DeviceException e)
		    {
			    ReportDeviceExceptions(e);
		    }
	    }

        #region Relative and absolute movement

        public void MoveRelativePosition(int step)
        {
	        try
	        {
		        VerifyDeviceConnected(GetCurrentMethod());

		        // The target is read position plus step, taken at call time. For example, 100 with
		        // step -30 moves to 70. A sum beyond int range wraps in the default unchecked
		        // context.
		        int position = _inertialMotor.GetPosition(_channel);
				_inertialMotor.MoveTo(_channel, position + step, null);
	        }
	        catch (DeviceException e)
	        {
		        ReportDeviceExceptions(e);
	        }
        }

        public void MoveAbsolutePosition(int position)
        {
            try
	        {
		        VerifyDeviceConnected(GetCurrentMethod());

                _inertialMotor.MoveTo(_channel, position, null);
	        }
	        catch (DeviceException e)
	        {
		        ReportDeviceExceptions(e);
	        }
		}

        /// <summary>
        /// Status returns null after reporting a device error, so in that case this read throws
        /// NullReferenceException.
        /// </summary>
        public bool IsMoving => Status.IsMoving;

        /// <summary>
        /// True only when no entry in the controller's Device.Status reports IsMoving. An empty
        /// collection yields true.
        /// </summary>
        public bool CanMove => Device.Status.Any(item => item.Value.IsMoving) == false;

        #endregion // Relative and absolute movement

        #region Stop movement

        public void Stop(int timeout = 0)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());

				_inertialMotor.Stop(_channel);
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }
        }

        #endregion // Stop movement

        #region Jogging

        /// <summary>
        /// Unlike the move methods, the jog methods have no verify step or catch, so a
        /// DeviceException reaches the caller.
        /// </summary>
        public void Jog(InertialMotorJogDirection direction)
        {
            _inertialMotor.Jog(_channel, direction, null);
			}

        public void JogBack()
        {
			_inertialMotor.Jog(_channel, InertialMotorJogDirection.Reverse, null);
		}

        public void JogForward()
        {
			_inertialMotor.Jog(_channel, InertialMotorJogDirection.Forward, null);
		}

        public void StopJogging()
        {
            // Makes the same controller Stop call as Stop(), but without the connection check or
            // error reporting.
            _inertialMotor.Stop(_channel);
        }

        #endregion // Jogging

        #region Status

        public InertialMotorStatus Status
        {
            get
            {
                try
                {
                    VerifyDevice(GetCurrentMethod());

                    return Device.ChannelStatus(_channel);
                }
                catch (DeviceException e)
                {
                    ReportDeviceExceptions(e);
                    // After the error is reported, callers receive null instead of an exception
                    // and must check for it.
                    return null;
                }
            }
        }

        #endregion // Status

        #region Device Parameters

        public DriveParams GetDriveParams()
        {
	        try
	        {
		        VerifyDevice(GetCurrentMethod());

		        return _inertialMotor.GetDriveParameters(_channel);
	        }
	        catch (DeviceException e)
	        {
		        ReportDeviceExceptions(e);
		        // A null result means the read failed and the error was already reported.
		        return null;
	        }
		}

        public void SetDriveParams(DriveParams pars)
        {
	        try
	        {
		        VerifyDevice(GetCurrentMethod());

		        _inertialMotor.SetDriveParameters(_channel, pars);
	        }
	        catch (DeviceException e)
	        {
		        ReportDeviceExceptions(e);
	        }
        }

		public JogParams GetJogParams()
		{
			try
			{
				VerifyDevice(GetCurrentMethod());

				return _inertialMotor.GetJogParameters(_channel);
			}
			catch (DeviceException e)
			{
				ReportDeviceExceptions(e);
				return null;
			}
		}

		public void SetJogParams(JogParams pars)
		{
			try
			{
				VerifyDevice(GetCurrentMethod());

				_inertialMotor.SetJogParameters(_channel, pars);
			}
			catch (DeviceException e)
			{
				ReportDeviceExceptions(e);
			}
		}
		#endregion // Device Parameters

		#region Device Info

		/// <summary>
		/// BaseDevice, Device and Controller all return the same controller instance passed to the
		/// constructor.
		/// </summary>
		public override IGenericDeviceCLI BaseDevice
        {
            get { return Device; }
        }

        public IInertialMotor Device
        {
            get { return _inertialMotor; }
        }

        public override IGenericCoreDeviceCLI Controller
        {
            get { return _inertialMotor; }
        }

        public SingleDeviceInfo DeviceInfo { get; private set; }

        /// <summary>
        /// specific implementation to fetch device info
        /// </summary>
        public override void FetchDeviceInfo()
        {
            // The as cast yields null when the returned info is not a SingleDeviceInfo. That value
            // is still passed to VerifyDeviceInfoSerialNo.
            DeviceInfo = GetDeviceInfo(DeviceInfoType.ChannelInfo) as SingleDeviceInfo;
            VerifyDeviceInfoSerialNo(DeviceInfo);
        }

        /// <summary>
        /// Throws DeviceMovingException when this channel alone reports moving, after an optional
        /// connection check. It ignores the other channels, unlike CanMove.
        /// </summary>
        protected void VerifyDeviceMoving(string methodName, bool checkConnection = true)
        {
            if (checkConnection)
            VerifyDeviceConnected(methodName);

            if (Status.IsMoving)
            throw new DeviceMovingException(DeviceID, methodName);
        }
        #endregion // Device Info
    }
}
