// Stands in for the native libraries of the T-Cube and K-Cube laser diode, laser source, TEC,
// solenoid and inertial motor controllers (not in this repo). A controller keeps what is set, by
// name and channel, and reports it back: an output (current, power, temperature, state, position)
// reads the value set, enable and disable flip a channel's state, a move reaches its target, a jog
// moves the position by the channel's jog step. A solenoid counts each switch to active (state 1);
// a TEC enabled holds its set temperature (hundredths of a degree) drawing 1 mA per 0.1 degree away
// from the ambient 20 degrees, and disabled sits at the ambient with no current.
using System;
using System.Collections.Generic;

public static class NativeController
{
    public const string Position = "Position";
    public const string JogStepForward = "JogStepForward";
    public const string JogStepReverse = "JogStepReverse";
    private const short Ambient = 2000;

    private sealed class Controller : NativeModule.IKeepsState
    {
        public NativeDevice Device;
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        private Dictionary<string, object> _stored;

        public void StoreState()
        {
            lock (this)
            {
                _stored = new Dictionary<string, object>(Values);
            }
        }

        public void RestoreState()
        {
            lock (this)
            {
                foreach (KeyValuePair<string, object> value in _stored ?? new Dictionary<string, object>())
                {
                    Values[value.Key] = value.Value;
                }
            }
        }
    }

    private static readonly Dictionary<string, Controller> _controllers = new Dictionary<string, Controller>();

    /// <summary>Opens the controller of a serial number; it keeps its values between opens.</summary>
    public static IntPtr Open(string serialNo)
    {
        Controller controller;
        lock (_controllers)
        {
            if (!_controllers.TryGetValue(serialNo, out controller))
            {
                controller = new Controller { Device = NativeModule.Device(serialNo) };
                _controllers.Add(serialNo, controller);
            }
        }
        return NativeModule.Alloc(controller);
    }

    private static Controller Of(long handle)
    {
        Controller controller = NativeModule.Target(handle) as Controller;
        if (controller == null || !controller.Device.Connected)
        {
            throw new InvalidOperationException("Controller not open");
        }
        return controller;
    }

    public static void Set<T>(long handle, string name, short channel, T value)
    {
        Controller controller = Of(handle);
        lock (controller)
        {
            object old;
            controller.Values.TryGetValue(name + channel, out old);
            controller.Values[name + channel] = value;
            if (name == "OperatingState" && value.Equals(1) && !value.Equals(old))
            {
                controller.Values["ToggleCount" + channel] = Get(handle, "ToggleCount", channel, 0u) + 1u;
            }
        }
    }

    public static T Get<T>(long handle, string name, short channel, T defaultValue)
    {
        Controller controller = Of(handle);
        lock (controller)
        {
            object value;
            return controller.Values.TryGetValue(name + channel, out value) || (value = Reading(controller, name, channel)) != null ? (T)value : defaultValue;
        }
    }

    /// <summary>The TEC readings, from the set temperature and the enabled state.</summary>
    private static object Reading(Controller controller, string name, short channel)
    {
        object enabled, set;
        short temperature = controller.Values.TryGetValue("Enabled" + channel, out enabled) && (bool)enabled && controller.Values.TryGetValue("Temperature" + channel, out set) ? (short)set : Ambient;
        switch (name)
        {
            case "TemperatureActual":
                return temperature;
            case "Current":
                return (short)((temperature - Ambient) / 10);
            default:
                return null;
        }
    }

    public static void Enable(long handle, short channel, bool enable)
    {
        Set(handle, "Enabled", channel, enable);
    }

    public static bool IsEnabled(long handle, short channel)
    {
        return Get(handle, "Enabled", channel, false);
    }

    /// <summary>A solenoid's key switch: on unless "KeyEnabled" is set off.</summary>
    public static bool IsKeyEnabled(long handle, short channel)
    {
        return Get(handle, "KeyEnabled", channel, true);
    }

    public static void MoveTo(long handle, short channel, int position)
    {
        Set(handle, Position, channel, position);
    }

    public static void Jog(long handle, short channel, bool forward)
    {
        int position = Get(handle, Position, channel, 0);
        MoveTo(handle, channel, forward ? position + Get(handle, JogStepForward, channel, 0) : position - Get(handle, JogStepReverse, channel, 0));
    }
}
