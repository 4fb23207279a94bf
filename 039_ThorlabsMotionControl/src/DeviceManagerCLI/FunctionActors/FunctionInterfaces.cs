using System;
using System.Collections.Generic;

namespace Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors
{
    /// <summary>Marks the parameter interfaces that a function parameter definition reads and writes.</summary>
    public interface IFunctionParameters
    {
    }

    public interface ITimedFunctionParameters : IFunctionParameters
    {
        int TimerDurationMS { get; set; }
    }

    public interface ISetNameTag : IFunctionParameters
    {
        string NameTag { get; set; }
    }

    public interface ISetRepeatCount : IFunctionParameters
    {
        int RepeatCount { get; set; }
    }

    public interface ISetWaitFunction : IFunctionParameters
    {
        int TimeMS { get; set; }
    }

    public interface ILogOutputFunction : IFunctionParameters
    {
        string Message { get; set; }

        bool Header { get; set; }
    }

    public interface ISetOutputPortParam : IFunctionParameters
    {
        int OutputPort { get; set; }
    }

    public interface ISetOutputPortStateParamFunction : IFunctionParameters
    {
        OutputPortStates OutputPortState { get; set; }
    }

    /// <summary>A core device that holds the functions a sequence can call on it.</summary>
    public interface IGetFunctionCollection
    {
        FunctionActorCollection GetFunctionCollection();
    }

    /// <summary>A device whose digital outputs a sequence can set.</summary>
    public interface IDigitalOutputActor
    {
        void SetDigitalOutput(int outputId, OutputPortStates requiredState);
    }

    /// <summary>Where the function actors log what a sequence does to each device.</summary>
    public interface ISequenceLogger
    {
        void LogDeviceEntry(string eventID, string text, Dictionary<string, object> parameters = null);

        void LogDeviceHeader(string eventID, string text);

        void LogDeviceComments(string eventID, string text);

        void LogError(string eventID, string error, Exception ex);

        void LogWarning(string eventID, string warning, string text = null, Dictionary<string, object> parameters = null);
    }
}
