/*
 * Holds the settings for a device-initialisation run at startup: the device names, the load-all
 * and group-all flags, and callbacks for completion, splash-screen text and startup-option
 * updates. The constructor fills all of these; the two counters are left at zero.
 */
using System;
using System.Collections.Generic;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Classes
{
    internal class InitializeDevicesStartupArgs
    {
        public bool _loadAll;
        public bool _groupAll = true;
        public Action _onComplete;
        public Action<string> _updateSplashScreen;
        public Action<bool> _updateStartupOptions;
        public Dictionary<string, bool> _loadDevices;

        /// <summary>
        /// Public counters that the constructor never sets, so both start at zero.
        /// </summary>
        public int _devicesLoaded;
        public int _devicesCount;

        public InitializeDevicesStartupArgs(IEnumerable<string> devices, bool loadAll, bool groupAll, Action onComplete,
            Action<string> updateSplashScreen, Action<bool> updateStartupOptions)
        {
            Devices = devices;
            _loadAll = loadAll;
            _groupAll = groupAll;
            _onComplete = onComplete;
            _updateSplashScreen = updateSplashScreen;
            _updateStartupOptions = updateStartupOptions;
        }

        public IEnumerable<string> Devices { get; }
    }
}
