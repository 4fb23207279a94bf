using System;

namespace Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors
{
    /// <summary>A parameter definition whose range or units follow the device settings.</summary>
    public interface IScaledActorDefinition
    {
        event EventHandler<ActorSettingsChangedEventArgs> ActorSettingsChanged;
    }
}
