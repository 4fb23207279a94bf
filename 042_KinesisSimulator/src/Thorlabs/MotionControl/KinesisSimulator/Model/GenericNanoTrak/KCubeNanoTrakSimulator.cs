/*
 * Seeds a KCube NanoTrak simulator with default unit-wide settings and per-channel settings for
 * channels 1 and 2, then defers to the base initialisation. It also simulates an XY scan.
 * StartXYScan checks its request, loads a 96x96 one-byte-per-pixel image once, and arms a one-shot
 * timer. Each timer tick sends one scan line as a raw KNA_GET_XYSCANLINE response and re-arms the
 * timer until 96 lines have gone out. StopXYScan disposes the pending timer. The four private
 * fields carry the scan state between these calls.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Media.Imaging;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericNanoTrak
{
    public class KCubeNanoTrakSimulator : NanoTrakSimulator
    {
        public KCubeNanoTrakSimulator(long deviceID, int deviceType, byte deviceAddress, KCubeNanoTrak genericQuad) : base(deviceID, deviceType, deviceAddress, genericQuad)
        {
        }

        public override bool InitializeSimulation(long deviceID)
        {
            NanoTrak.UpdateData(DeviceConstants.Getters.PZ_GET_PIEZOCONNECT, DeviceAddress, (short)100, true);
            NanoTrak.UpdateData(DeviceConstants.Getters.PZ_GET_OUTPUTLUTPARAMS, DeviceAddress, new KNA_IOSettings()
            {
                lowVoltageOutRange = KNA_VoltageRange.NT_VoltageRange_10v,
                lowVoltageOutputRoute = KNA_OutputVoltageRoute.NT_IO1Only,
                highVoltageOutRange = KNA_HighVoltageRange.NT_HighVoltageRangeNone,
                highVoltageOutputRoute = KNA_HighVoltageRoute.NT_IO2NoConnection,
            }, true);
            NanoTrak.UpdateData(DeviceConstants.Getters.PZ_GET_LPFILTER, DeviceAddress, new NT_LowPassFilterParameters()
            {
                param1 = NT_LowPassFrequency.NT_LowPass_100Hz,
                param2 = NT_LowPassFrequency.NT_LowPassNone,
                param3 = NT_LowPassFrequency.NT_LowPassNone,
                param4 = NT_LowPassFrequency.NT_LowPassNone,
                param5 = NT_LowPassFrequency.NT_LowPassNone,
            }, true);
            NanoTrak.UpdateData(DeviceConstants.Getters.PZ_GET_MMIPARAMS, DeviceAddress, new MMIParams()
            {
                DisplayIntensity = 75,
                WheelStep = KNA_MMIWheelSpeed.Medium,
                reserved =""
            }, true);
            NanoTrak.UpdateData(DeviceConstants.Getters.PZ_GET_STAGETRIGCFG, DeviceAddress, new TrigIOConfig()
            {
                Trig1Mode = KNA_TriggerMode.Input,
                Trig1Polarity = KNA_TriggerPolarity.High,
                Trig2Mode = KNA_TriggerMode.Input,
                Trig2Polarity = KNA_TriggerPolarity.High,
                Trig1Unused = 0,
                Trig2Unused = 0,
                reserved =""
            }, true);
            // UpdateDataNTChan stores the value for one channel. Here channel 1 gets
            // position-control mode 1, and the same two settings are repeated for channel 2 below.
            NanoTrak.UpdateDataNTChan(DeviceConstants.Getters.PZ_GET_POSCONTROLMODE, DeviceAddress, 1, (byte)1, true);
            NanoTrak.UpdateDataNTChan(DeviceConstants.Getters.PZ_GET_PIEZOCTLPARAMS, DeviceAddress, 1, new PiezoPIConsts()
            {
                Proportional = 0x65,
                Integral = 0x63
            }, true);
            NanoTrak.UpdateDataNTChan(DeviceConstants.Getters.PZ_GET_POSCONTROLMODE, DeviceAddress, 2, (byte)1, true);
            NanoTrak.UpdateDataNTChan(DeviceConstants.Getters.PZ_GET_PIEZOCTLPARAMS, DeviceAddress, 2, new PiezoPIConsts()
            {
                Proportional = 0x65,
                Integral = 0x63
            }, true);

            NanoTrak.UpdateData(DeviceConstants.Getters.NT_GET_TIAGAIN, DeviceAddress, (ushort)2, true);
            
            return base.InitializeSimulation(deviceID);
        }

        /// <summary>
        /// _isScanning blocks a second StartXYScan while a scan is running. _timer holds the
        /// current one-shot timer. _imageBytes caches the image across scans. _lineCount counts the
        /// lines sent so far in this scan, from 0 to 96.
        /// </summary>
        private bool _isScanning;
        private Timer _timer;
        private byte[] _imageBytes;
        private short _lineCount;

        /// <summary>
        /// Returns false if a scan is already running or if the first two request bytes are not
        /// both 0x05. The request must hold at least two bytes, or indexing it throws.
        /// </summary>
        public bool StartXYScan(byte[] bytes)
        {
            if (_isScanning)
            {
                return false;
            }

            if (bytes[0] != 0x05 || bytes[1] != 0x05)
            {
                return false;
            }

            // The bitmap is decoded only on the first scan. Later scans reuse the same 9216-byte
            // buffer.
            if (_imageBytes == null)
            {
                _imageBytes = new Byte[96 * 96];
                var image = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.KinesisSimulator;component/Images/sample_gray.bmp"));
                // A stride of 96 copies each image row into 96 consecutive bytes, so row r starts
                // at offset r*96.
                image.CopyPixels(_imageBytes,96,0);
            }
            

            // Every scan restarts from the first line, even if an earlier scan was stopped
            // part-way.
            _lineCount = 0;
            _isScanning = true;
            // A period of 0 makes the timer fire once, 100 ms later. OnTimerBankTimer then creates
            // the next timer itself.
            _timer = new Timer(OnTimerBankTimer, this, 100, 0);

            return true;
        }

        public bool StopXYScan(byte[] bytes)
        {
            if (!_isScanning)
            {
                return false;
            }

            _timer.Dispose();
            _isScanning = false;

            return true;
        }

        private void OnTimerBankTimer(object stateInfo)
        {
            // Lines are sent from bottom to top. A _lineCount of 0 gives ScanLine 95, read from
            // offset 95*96 = 9120, and a _lineCount of 95 gives ScanLine 0.
            short scanLine = (short)(96 - _lineCount - 1);
            var handshake = new KNA_XYSCANLINE
            {
                ScanLine = scanLine,
                Range = NT_TIARange.NT_TIARange1_3nA,
                ScanData = _imageBytes == null ? Enumerable.Range(_lineCount, 96).Select(item => (byte)item).ToArray() : _imageBytes.Subset(scanLine * 96, 96)
            };
            var rawResponse = handshake.SerializeMessage();
            NanoTrak.SendRawResponse(DeviceConstants.Responses.KNA_GET_XYSCANLINE, DeviceAddress, rawResponse);

            // The increment happens before the test, so exactly 96 lines are sent, about 100 ms
            // apart.
            if (++_lineCount < 96)
            {
                _timer = new Timer(OnTimerBankTimer, this, 100, 0);
            }
            else
            {
                // When a scan finishes by itself the flag is cleared, so a later StartXYScan is
                // accepted and StopXYScan returns false.
                _isScanning = false;
            }
                
        }
    }
}
