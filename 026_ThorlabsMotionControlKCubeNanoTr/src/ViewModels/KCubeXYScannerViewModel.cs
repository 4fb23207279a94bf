/*
 * Runs an XY scan on a NanoTrak device and draws the 96 by 96 result into a WriteableBitmap, with
 * min/max scale labels, a clipboard copy and image saving. StartScan requests the scan and polls
 * every 100 ms on a thread-pool timer, fetching lines from 95 down to 0 into _scanData and
 * tracking the largest sample. Each line is painted through the dispatcher as green intensity.
 * Once all 96 lines have arrived, polling stops, Autoscale is switched on and the image is redrawn
 * stretched to the full 0–255 range. GetSettings reloads whatever lines are already available, and
 * PutSettings stops a running scan. _scanData is shared between timer and UI code and locked where
 * it is filled, cleared or copied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using Thorlabs.MotionControl.KCube.NanoTrakUI.Model;
using Thorlabs.MotionControl.KCube.NanoTrakCLI;
using Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels;
using System.IO;
using System.Reflection;

namespace Thorlabs.MotionControl.KCube.NanoTrakUI.ViewModels
{
    public class KCubeXYScannerViewModel : NanoTrakSettingsViewModel
    {
        private readonly IXYScanner _scanner;

        private Boolean _isScanning;
        private int _scanLineCount;

        private String _minScale;
        private String _maxScale;

        /// <summary>
        /// Largest sample among fetched lines; 0 means no data, which also makes RedisplayData do
        /// nothing.
        /// </summary>
        private Int16 _largestByte;

        private ICommand _getStartScanRelayCommand;
        private ICommand _getStopScanRelayCommand;
        private ICommand _getCopyToClipboardRelayCommand;
        private ICommand _getSaveRelayCommand;

        /// <summary>
        /// Each command is created on first access and then cached.
        /// </summary>
        public ICommand ClickStartScanCommand => _getStartScanRelayCommand ?? (_getStartScanRelayCommand = new RelayCommand(StartScan));
        public ICommand ClickStopScanCommand => _getStopScanRelayCommand ?? (_getStopScanRelayCommand = new RelayCommand(StopScan));
        public ICommand ClickCopyToClipboardCommand => _getCopyToClipboardRelayCommand ?? (_getCopyToClipboardRelayCommand = new RelayCommand(CopyToClipboard));
        public ICommand ClickSaveCommand => _getSaveRelayCommand ?? (_getSaveRelayCommand = new RelayCommand(Save));
        /// <summary>
        /// Bitmap updates made from the timer thread are queued through this wrapper.
        /// </summary>
        private readonly ViewModelDispatcher_DEPRECATED _wrappedDispatcher = new ViewModelDispatcher_DEPRECATED();

        private System.Threading.Timer _scanTimer;
        /// <summary>
        /// Keyed by scan line number 0–95, so a refetched line replaces the old one.
        /// </summary>
        private Dictionary<int, XYScanLine> _scanData = new Dictionary<int, XYScanLine>();
        private WriteableBitmap _writeableBitmap;

        private Boolean _showAsPercentage;
        private Boolean _autoscale;

        public KCubeXYScannerViewModel(IEditableSource owner, IXYScanner scanner)
            : base(owner, false)
        {
            // 96×96 pixels at 96 DPI, Bgr32, so each pixel takes 4 bytes.
            _writeableBitmap = new WriteableBitmap(96, 96, 96, 96, PixelFormats.Bgr32, null);

            _scanner = scanner;

            UpdateMinMaxScale();
        }

        public override void GetSettings(INanoTrakDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            base.GetSettings(deviceSettings, settingsLoadOption);
            // IsValid follows the base class's CurrentSettings, and the image is then rebuilt from
            // the scanner.
            IsValid = CurrentSettings;
            GetAllData();
        }

        public override void PutSettings(INanoTrakDeviceSettings deviceSettings)
        {
            // Nothing is written into the device settings; applying settings only ends a running
            // scan.
            StopScan();
        }

        public String MinScale
        {
            get { return _minScale; }
            set
            {
                _minScale = value;
                RaisePropertyChanged(() => MinScale);
            }
        }

        public String MaxScale
        {
            get { return _maxScale; }
            set
            {
                _maxScale = value;
                RaisePropertyChanged(() => MaxScale);
            }
        }

        public Boolean Autoscale
        {
            get { return _autoscale; }
            set
            {
                // The equality check means setting the same value does not recompute the labels or
                // redraw.
                if (_autoscale != value)
                {
                    _autoscale = value;
                    RaisePropertyChanged(() => Autoscale);

                    UpdateMinMaxScale();
                    RedisplayData();
                }
            }
        }

        public Boolean ShowAsPercentage
        {
            get { return _showAsPercentage; }
            set
            {
                if (_showAsPercentage != value)
                {
                    _showAsPercentage = value;
                    RaisePropertyChanged(() => ShowAsPercentage);

                    // Only the labels change; the image is not redrawn.
                    UpdateMinMaxScale();
                }
            }
        }

        private void ClearScanData()
        {
            _largestByte = 0;
            lock (_scanData) _scanData.Clear();
            _scanLineCount = 0;
            ClearImage();

            UpdateMinMaxScale();
        }

        private void ClearImage()
        {
            _writeableBitmap.Lock();
            // Blue, green, red, unused: mid grey. The stride is 4 because each write covers one
            // pixel.
            var data = new Byte[] { 128, 128, 128, 0 };
            for (int y = 0; y < 96; y++) for (int x = 0; x < 96; x++)
            {
                    // Int32Rect takes X first, so y is the X coordinate here. The double loop
                    // still covers all 96×96 pixels.
                    Int32Rect rcRoi = new Int32Rect(y, x, 1, 1);
                    _writeableBitmap.WritePixels(rcRoi, data, 4, 0);
                }
            _writeableBitmap.AddDirtyRect(new Int32Rect(0, 0, 96, 96));
            _writeableBitmap.Unlock();
            ImageSource = _writeableBitmap;
        }

        /// <summary>
        /// lineNo is the X coordinate, so each scan line becomes a vertical column. The dirty rect
        /// (lineNo, 0, 1, 96) matches it.
        /// </summary>
        private void UpdateRow(int lineNo, Byte[] data)
        {
            _writeableBitmap.Lock();
            var r = new Byte[] { 0, 255, 0, 0 };
            for (int x = 0; x < 96; x++)
            {
                // Only green carries the sample: a value of 200 gives pixel B0 G200 R0.
                r[1] = data[x];
                Int32Rect rcRoi = new Int32Rect(lineNo, x, 1, 1);
                _writeableBitmap.WritePixels(rcRoi, r, 4, 0);
            }
            _writeableBitmap.AddDirtyRect(new Int32Rect(lineNo, 0, 1, 96));
            _writeableBitmap.Unlock();
        }

        private void GetAllData()
        {
            ClearScanData();
            for (int i = 0; i < 96; i++)
            {
                if (!GetScanLine(95 - i)) break;
                _scanLineCount = i;
            }
        }

        private bool GetScanLine(int lineNo)
        {
            if (_scanner.IsXYScanLineAvailable(lineNo))
            {
                var line = _scanner.GetXYScanLine(lineNo);
                lock (_scanData) _scanData[lineNo] = line;
                // LINQ Max throws on an empty ScanData array.
                _largestByte = Math.Max(_largestByte, line.ScanData.Max());
                // lineNo and line are captured for each call, so the queued draw uses this line's
                // data.
                _wrappedDispatcher.BeginInvoke(() => UpdateRow(lineNo, line.ScanData));
                if (lineNo == 0) UpdateMinMaxScale();
                return true;
            }
            return false;
        }

        /// <summary>
        /// The unit is the last two characters of the TIA range text, and the number is what
        /// remains after the "TIA range " prefix is stripped. For text like "TIA range 10mA" with
        /// _largestByte 128, fixed scale gives 10mA. Autoscale gives 10×128/255 ≈ 5.02mA, or
        /// (int)50.196 = 50%. Any exception, such as an unparsable number or no key 0, blanks both
        /// labels.
        /// </summary>
        private void UpdateMinMaxScale()
        {
            try
            {
                var range = (_scanLineCount > 0) ? EnumAttribute.GetStringValue(_scanData[0].TIARange) : EnumAttribute.GetStringValue(_scanner.GetTIARange());
                String postFix = range.Substring(range.Length - 2, 2); // mA/uA
                range = range.Substring(0, range.Length - 2);
                if (range.StartsWith("TIA range "))
                {
                    range = range.Remove(0, 10);
                }
                // While scanning, or with Autoscale off, the labels show the full range.
                if (!Autoscale || IsScanning)
                {
                    if (ShowAsPercentage)
                    {
                        MaxScale = "100%";
                        MinScale = "0%";
                    }
                    else
                    {
                        MaxScale = range + postFix;
                        MinScale = "0" + postFix;
                    }
                }
                else
                {
                    if (ShowAsPercentage)
                    {
                        MinScale = "0%";
                        MaxScale = String.Format("{0}%", (int)(100m * ((decimal)_largestByte / 255)));
                    }
                    else
                    {
                        decimal d = Decimal.Parse(range);
                        d *= (decimal)_largestByte / 255;
                        MaxScale = String.Format("{0:0.##}{1}", d, postFix);
                        MinScale = "0" + postFix;
                    }
                }
            }
            catch (Exception)
            {
                MaxScale = "";
                MinScale = "";
            }
        }

        public Boolean IsScanning
        {
            get { return _isScanning; }
            set
            {
                _isScanning = value;
                RaisePropertyChanged(() => IsScanning);
            }
        }

        private void RedisplayData()
        {
            if (_largestByte == 0)
            {
                return;
            }

            _wrappedDispatcher.BeginInvoke(() => { ClearImage(); });
            // With _largestByte 128 the scale is about 1.992, so a sample of 64 maps to 127. Since
            // no sample exceeds _largestByte, results stay within a byte.
            Double scale = (255.0 / _largestByte);

            List<KeyValuePair<int, XYScanLine>> lines;
            // A snapshot is taken under the lock so the loop and the queued draws do not hold it.
            lock (_scanData) lines = _scanData.ToList();
            foreach (var scanData in lines)
            {
                // With Autoscale off the raw bytes are drawn unchanged.
                var data = (Autoscale && (scale > 0)) ? scanData.Value.ScanData.Select(b => ((byte)(b * scale))).ToArray() : scanData.Value.ScanData;
                _wrappedDispatcher.BeginInvoke(() => UpdateRow(scanData.Key, data));
            }
        }

        public WriteableBitmap ImageSource
        {
            get { return _writeableBitmap; }
            set
            {
                _writeableBitmap = value;
                RaisePropertyChanged(() => ImageSource);
            }
        }

        // startScan
        private void StartScan()
        {
            // Both the view model's flag and the device's flag must show no scan. Autoscale is
            // turned off first so the labels show the full range during the scan.
            if (!IsScanning && !_scanner.IsXYScanning)
            {
                IsScanning = true;
                ClearScanData();
                Autoscale = false;

                _scanner.RequestXYScan();
                // First tick at 100 ms, then every 100 ms. Each tick drains every line already
                // available, counting down from 95. The 96th line ends polling, switches on
                // Autoscale and redraws.
                _scanTimer = new System.Threading.Timer(state =>
                {
                    while (_scanLineCount < 96 && GetScanLine(95 - _scanLineCount)) ++_scanLineCount;
                    if (_scanLineCount >= 96)
                    {
                        IsScanning = false;
                        StopTimer();
                        Autoscale = true;
                        RedisplayData();
                    }
                }, this, 100, 100);
            }
        }

        /// <summary>
        /// Also called from inside the timer callback itself, once all lines are in.
        /// </summary>
        private void StopTimer()
        {
            if (_scanTimer != null)
            {
                _scanTimer.Dispose();
                _scanTimer = null;
            }
        }

        /// <summary>
        /// Does nothing unless both flags report a scan in progress.
        /// </summary>
        private void StopScan()
        {
            if (IsScanning && _scanner.IsXYScanning)
            {
                StopTimer();
                IsScanning = false;
                _scanner.StopXYScan();
            }
        }

        private void CopyToClipboard()
        {
            Clipboard.SetImage(ImageSource);

            MessageBox.Show("Copied to clipboard");
        }
        #region Save image code and variables
        static public String ApplicationName
        {
            get
            {
                return ((AssemblyTitleAttribute)Attribute.GetCustomAttribute(Assembly.GetEntryAssembly(), typeof(AssemblyTitleAttribute), false)).Title;
            }
        }

        static public string Company
        {
            get
            {
                return ((AssemblyCompanyAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCompanyAttribute), false)).Company;
            }
        }

        static public string UserPath
        {
            // Documents folder, then the executing assembly's company, then the entry assembly's
            // title.
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Company, ApplicationName); }
        }

        /// <summary>
        /// Makes sure the user folder exists, reporting any failure in a message box, and then
        /// offers a save dialog opened there.
        /// </summary>
        private void Save()
        {
            var path = UserPath;
            if (!Directory.Exists(path))
            {
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch (FileNotFoundException)
                {
                    MessageBox.Show("Unable to create directory \"" + path + "\" - Access is restricted", "Save XYScan Image Error");
                    return;
                }
                catch (Exception e)
                {
                    MessageBox.Show("Unable to create directory \"" + path + "\" - " + e.Message, "Save XYScan Image Error");
                    return;
                }

                if (!Directory.Exists(path))
                {
                    MessageBox.Show("Unable to create directory \"" + path + "\"", "Save XYScan Image Error");
                    return;
                }
            }

            var save = new SaveFileDialog
            {
                CheckPathExists = true,
                CheckFileExists = false,
                FileName = "XYScan Image",
                DefaultExt = ".bmp",
                Filter = "Bitmap (.bmp)|*.bmp|Image(.jpeg)|*.jpeg|Png Image(.png)|*.png|Tiff Image(.tiff)|*.tiff",
                InitialDirectory = @path
            };
            var dr = save.ShowDialog();
            if (dr == true)
            {
                // The file is created, or truncated, as soon as the dialog is confirmed.
                // FilterIndex is 1-based in the Filter order: bmp, jpeg, png, tiff.
                FileStream stream = new FileStream(save.FileName, FileMode.Create);
                BitmapEncoder encoder;
                // Save the bitmap.
                switch (save.FilterIndex)
                {
                    default:
                        return;
                    case 1:
                        encoder = new BmpBitmapEncoder();
                        break;
                    case 2:
                        encoder = new JpegBitmapEncoder();
                        break;
                    case 3:
                        encoder = new PngBitmapEncoder();
                        break;
                    case 4:
                        encoder = new TiffBitmapEncoder();
                        break;
                }
                // Encodes whatever the bitmap currently shows, scaled or raw.
                encoder.Frames.Add(BitmapFrame.Create(ImageSource));
                encoder.Save(stream);
                stream.Close();
            }
        }
        #endregion
    }
}
