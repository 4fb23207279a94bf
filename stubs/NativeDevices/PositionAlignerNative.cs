// Stands in for the native libraries of the T-Cube quad detector and the K-Cube position aligner (not
// in this repo): the operating mode, the demanded position and the parameters set, which are kept and
// reported back, and the beam the detector sees. The stand-in beam has a sum of SumVolts when it sits
// at the centre, less the further off it sits (none at a +/-10 V corner), and none while the detector is
// disabled; outside monitoring it sits where the position is driven to, in monitoring it stays put.
using System;
using System.Collections.Generic;

public static class NativePositionAligner
{
    public const uint Monitoring = 0x1, OpenLoop = 0x2, ClosedLoop = 0x4, Enabled = 0x80000000;
    public const double SumVolts = 5.0;

    /// <summary>What a detector keeps; modes are 1 monitoring, 2 open loop, 3 closed loop.</summary>
    public sealed class Detector : NativeModule.IKeepsState
    {
        public short Mode = 2;
        public bool Enabled = true;
        public double DemandX, DemandY;
        public double DiffX, DiffY;
        public readonly Dictionary<string, object> Parameters = new Dictionary<string, object>();
        private Detector _stored;

        public void StoreState()
        {
            lock (this)
            {
                _stored = new Detector { Mode = Mode, DemandX = DemandX, DemandY = DemandY, DiffX = DiffX, DiffY = DiffY };
                foreach (KeyValuePair<string, object> parameter in Parameters)
                {
                    _stored.Parameters.Add(parameter.Key, parameter.Value);
                }
            }
        }

        public void RestoreState()
        {
            lock (this)
            {
                if (_stored != null)
                {
                    Mode = _stored.Mode;
                    DemandX = _stored.DemandX;
                    DemandY = _stored.DemandY;
                    DiffX = _stored.DiffX;
                    DiffY = _stored.DiffY;
                    foreach (KeyValuePair<string, object> parameter in _stored.Parameters)
                    {
                        Parameters[parameter.Key] = parameter.Value;
                    }
                }
            }
        }
    }

    private static readonly Dictionary<string, Detector> _detectors = new Dictionary<string, Detector>();

    public static IntPtr Open(string serialNo)
    {
        Detector detector;
        lock (_detectors)
        {
            if (!_detectors.TryGetValue(serialNo, out detector))
            {
                detector = new Detector();
                _detectors.Add(serialNo, detector);
            }
        }
        return NativeModule.Alloc(detector);
    }

    public static Detector Get(long id)
    {
        Detector detector = NativeModule.Target(id) as Detector;
        if (detector == null)
        {
            throw new InvalidOperationException("No detector " + id);
        }
        return detector;
    }

    public static uint StatusBits(long id)
    {
        Detector detector = Get(id);
        short mode = detector.Mode;
        return (detector.Enabled ? Enabled : 0) | (mode == 1 ? Monitoring : mode == 3 ? ClosedLoop : OpenLoop);
    }

    public static void Enable(long id, bool enable)
    {
        Get(id).Enabled = enable;
    }

    public static double Sum(long id)
    {
        Detector detector = Get(id);
        lock (detector)
        {
            return detector.Enabled ? SumVolts * Math.Max(0, 1 - (detector.DiffX * detector.DiffX + detector.DiffY * detector.DiffY) / 200) : 0;
        }
    }

    public static void SetMode(long id, short mode)
    {
        Get(id).Mode = mode;
    }

    /// <summary>Drives the position; outside monitoring the beam follows it.</summary>
    public static void SetDemand(long id, double x, double y)
    {
        Detector detector = Get(id);
        lock (detector)
        {
            detector.DemandX = x;
            detector.DemandY = y;
            if (detector.Mode != 1)
            {
                detector.DiffX = x;
                detector.DiffY = y;
            }
        }
    }

    public static T Parameter<T>(long id, string name, T defaultValue)
    {
        Detector detector = Get(id);
        lock (detector)
        {
            object value;
            return detector.Parameters.TryGetValue(name, out value) ? (T)value : defaultValue;
        }
    }

    public static void SetParameter(long id, string name, object value)
    {
        Detector detector = Get(id);
        lock (detector)
        {
            detector.Parameters[name] = value;
        }
    }
}
