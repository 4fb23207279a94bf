using System;
using System.Collections.Generic;

namespace Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors
{
    /// <summary>The base class for all non-waitable function actors</summary>
    public abstract class FunctionActor
    {
        /// <summary>
        /// Set once in the constructor and never changed, so ActorType() reports the flags the
        /// actor was built with for its whole life.
        /// </summary>
        private readonly FunctionActorTypes _actorType;
        /// <summary>The last unique identifier handed out to an actor</summary>
        private static long _lastUniqueID;
        /// <summary>Specify function actor types</summary>
        [Flags]
        public enum FunctionActorTypes
        {
            /// <summary>A command that stops a process</summary>
            Wait = 1,
            /// <summary>A command that tags a location </summary>
            Tag = 2,
            /// <summary>A command that negotiates a repeat loop.</summary>
            Repeat = 4,
            /// <summary>A generic commmand, not requiring a device</summary>
            Command = 32,
            /// <summary>A device specific command</summary>
            DeviceCmd = 16,
        }

        /// <summary>The descriptive name - used by the NodeView control</summary>
        protected string _description;
        /// <summary>The long / detailed description - used by the NodeView control with full code snippet inclusion</summary>
        protected string _longDescription;
        /// <summary>The function definitions of the parameters passed to this function (if any)</summary>
        protected List<FunctionParameterDefinition> _functionDefinitions;
        /// <summary>An internal flag indicating whether this actor is ENABLED or NOT (applies to EVERY function actor)</summary>
        protected bool _enabled;
        /// <summary>The list of DeviceSettings this actor uses</summary>
        protected List<DeviceSettingsSectionIDs> _usedDeviceSettingsID;
        /// <summary>A device flagged by this actor to be used in device settings update notifications</summary>
        protected IGenericDeviceCLI _device;
        /// <summary>A core device flagged by this actor to be used in device settings update notifications</summary>
        protected IGenericCoreDeviceCLI _coreDevice;
        /// <summary>The device settings the actors uses</summary>
        protected DeviceSettings _deviceSettings;
        /// <summary>Invokes actor performs the required work</summary>
        /// <param name="params">The device specific function parameters.</param>
        /// <param name="sequenceLogger">The sequence logger to log the actions to.</param>
        /// <returns>true if “active”, ie. the actor is not to be called again until after it has been passivated</returns>
        public abstract bool Invoke(FunctionParameters @params, ISequenceLogger sequenceLogger);
        /// <summary>Create an instance of the required function parameters with required defaults</summary>
        /// <returns>An instance of the required function parameters</returns>
        public abstract FunctionParameters CreateParameter();
        /// <summary>Verify or correct the supplied parameter collection for valid limits etc.</summary>
        /// <param name="params">The parameter object to be verified.</param>
        /// <returns>true if "valid” - meaning within or, if supported, corrected to within, the known limits</returns>
        public abstract bool VerifyParameters(FunctionParameters @params);
        /// <summary>Construction of a non-waitable device command for devices</summary>
        /// <param name="device">The device to invoke the action on.</param>
        /// <param name="description">The description of the function for use by NodeView control etc.</param>
        public FunctionActor(IGenericDeviceCLI device, string description, FunctionActorTypes actorType)
        {
            // The settings ID list and the definition list start empty rather than null, so
            // AddDeviceSettingsID and callers that add definitions can append without a null
            // check.
            _usedDeviceSettingsID = new List<DeviceSettingsSectionIDs>();
            _actorType = actorType;
            _device = device;
            // Holds the same device seen through its core interface; it is null when the device
            // does not implement IGenericCoreDeviceCLI, so code that needs the core device must
            // check it.
            _coreDevice = device as IGenericCoreDeviceCLI;
            _description = description;
            // The long description starts as a copy of the short one; subclasses that want more
            // override LongDescription instead.
            _longDescription = description;
            _enabled = true;
            _deviceSettings = null;
            _functionDefinitions = new List<FunctionParameterDefinition>();
        }

        /// <summary>Construction of a non-waitable device command for generic devices (ie device status is irrelevant and not required)</summary>
        /// <param name="device">The generic device to invoke the action on.</param>
        /// <param name="description">The description of the function for use by NodeView control etc.</param>
        public FunctionActor(IGenericCoreDeviceCLI device, string description, FunctionActorTypes actorType)
        {
            // This overload never sets _device, so it stays null and only _coreDevice is usable;
            // device-specific actors need the other constructor.
            _usedDeviceSettingsID = new List<DeviceSettingsSectionIDs>();
            _actorType = actorType;
            _coreDevice = device;
            _description = description;
            _longDescription = description;
            _enabled = true;
            _deviceSettings = null;
            _functionDefinitions = new List<FunctionParameterDefinition>();
        }

        /// <summary>This provides a unique ID which can be used to track uniquely identify a returned message for a given actor (and process id).</summary>
        /// <returns>Unique identifier</returns>
        public static long NewUniqueID()
        {
            // Plain increment with no locking, so two threads asking at the same moment could get
            // the same ID. IDs start at 1, which keeps 0 free to mean "not started" for waitable
            // actors.
            return ++_lastUniqueID;
        }

        /// <summary>This is the friendly name of the command. It is common to all actors, and presented in the Node View etc.</summary>
        public string Description
        {
            get => _description;
            set => _description = value;
        }

        /// <summary>Returns the actor's type: a program command or device command</summary>
        public FunctionActorTypes ActorType()
        {
            return _actorType;
        }

        /// <summary>Test whether an actor can be interrupted after it has been invoked</summary>
        /// <returns>true if the actor can be stopped after it has been invoked</returns>
        public virtual bool CanStop()
        {
            // Plain actors cannot be interrupted once invoked; StoppableFunctionActor overrides
            // this to return true.
            return false;
        }
        /// <summary>When the device updates its settings the actors need to be advised (and if they "use" the settings) they can obtain the new settings</summary>
        /// <param name="deviceSettings">The new device settings.</param>
        /// <param name="settingsID">The id of the settings being updated (Use “null” for serial number level settings - and “Device” to indicate a device setting). NodeView uses new unique identifiers for each channel, so a null id will update all channels with the same device settings, non-null updates just the one channel.</param>
        public virtual void UpdateSettings(DeviceSettings deviceSettings, DeviceSettingsSectionIDs? settingsID)
        {
            // The base stores the settings whatever settingsID is; subclasses that care about
            // specific sections must filter in an override.
            _deviceSettings = deviceSettings;
        }

        /// <summary>When the device updates its settings the actors need to be advised (and if they "use" the settings) they can obtain the new settings</summary>
        /// <param name="deviceSettings">The new device settings.</param>
        /// <param name="settingsID">The id of the settings being updated (Use “null” for serial number level settings - and “Device” to indicate a device setting). NodeView uses new unique identifiers for each channel, so a null id will update all channels with the same device settings, non-null updates just the one channel.</param>
        public virtual void UpdateWithChannelSettings(DeviceSettings deviceSettings, DeviceSettingsSectionIDs? settingsID, int channelNumber)
        {
            // The channel number is ignored here; only the settings are kept.
            _deviceSettings = deviceSettings;
        }

        /// <summary>A function actor can advise the node view and other components which particular "areas" (channels) of the device setting the actor uses</summary>
        /// <param name="id">The area, or channel, associated with the settings that an actor uses.</param>
        public void AddDeviceSettingsID(DeviceSettingsSectionIDs id)
        {
            _usedDeviceSettingsID.Add(id);
        }

        /// <summary>Use this to test whether the actor uses settings associate with a particular id</summary>
        /// <param name="settingsID">The settings identifier - Use “null” for serial number level settings - and “Device” to indicate a device setting. An actor may use multiple areas (channels) so it is important to qualify these settings. NodeView uses new unique identifiers for each channel, so a null id will indicate it used only the device settings - which are seldom flagged by NodeView controls, but have a null settings id)</param>
        /// <returns>true if the actor uses the settings id - false otherwise</returns>
        public virtual bool UsesSettingsID(DeviceSettingsSectionIDs? settingsID)
        {
            // A null ID means serial-number level settings and always counts as used; a non-null
            // ID counts only if it was registered through AddDeviceSettingsID.
            return ((settingsID.HasValue && !_usedDeviceSettingsID.Contains(settingsID.Value)) ? 0 : 1) != 0;
        }

        /// <summary>Get the long description for the command.</summary>
        public virtual string LongDescription => "";

        /// <summary>Get or set whether the actor should be processed, or just passed over (requiring NO update notifications)</summary>
        public bool Enabled {
            get => _enabled;
            set => _enabled = value;
        }

        /// <summary>Get the settings used by the actor.</summary>
        public DeviceSettings Settings => _deviceSettings;

        /// <summary>Get or set the parameters required to be supplied by the node view control etc.</summary>
        public List<FunctionParameterDefinition> FunctionDefinitions {
            get => _functionDefinitions;
            set => _functionDefinitions = value;
        }
   }

    /// <summary>Base class for waitable actor classes</summary>
    public abstract class WaitableFunctionActor : FunctionActor
    {
        /// <summary>The Id returned by the invokation of the actor</summary>
        protected ulong _commandID;

        /// <summary>Invokes actor performs the required work</summary>
        /// <param name="params">The device specific function parameters.</param>
        /// <param name="callback">This is the method/callback that the actor must call when it is complete.</param>
        /// <param name="sequenceLogger">The sequence logger to log the actions to.</param>
        /// <returns>true if “active”, ie. the actor is not to be called again until after it has been passivated</returns>
        public abstract ulong Invoke(FunctionParameters @params, ISequenceLogger sequenceLogger, Action<ulong> callback);
        /// <summary>Construction of a waitable device command for devices</summary>
        /// <param name="device">The device to invoke the action on.</param>
        /// <param name="description">The description of the function for use by NodeView control etc.</param>
        public WaitableFunctionActor(IGenericDeviceCLI device, string description) : base(device, description, FunctionActorTypes.DeviceCmd)
        {
            // Zero means no command has been issued yet; NewUniqueID never hands out 0.
            _commandID = 0L;
        }

        /// <summary>Construction of a waitable device command for generic devices (ie device status is irrelevant and not required)</summary>
        /// <param name="device">The generic device to invoke the action on.</param>
        /// <param name="description">The description of the function for use by NodeView control etc.</param>
        public WaitableFunctionActor(IGenericCoreDeviceCLI device, string description) : base(device, description, FunctionActorTypes.DeviceCmd)
        {
            _commandID = 0L;
        }

        /// <summary>Invokes actor performs the required work</summary>
        /// <param name="params">The device specific function parameters.</param>
        /// <param name="sequenceLogger">The sequence logger to log the actions to.</param>
        /// <returns>true if “active”, ie. the actor is not to be called again until after it has been passivated</returns>
        public override bool Invoke(FunctionParameters @params, ISequenceLogger sequenceLogger)
        {
            // Runs the waitable Invoke with no callback, so completion cannot be reported back; a
            // zero command ID (failure) maps to false.
            return Invoke(@params, sequenceLogger, null) != 0L;
        }

        /// <summary>This methods is invoked after the notifier determines the step is complete</summary>
        /// <param name="params">The device specific function parameters.</param>
        /// <param name="sequenceLogger">The sequence logger to log the actions to.</param>
        /// <returns>true if the action was invoke successfully.</returns>
        public virtual bool PostStepInvoke(FunctionParameters @params, ISequenceLogger sequenceLogger)
        {
            return true;
        }

        /// <summary>Get the unique command Id used for this actor's command</summary>
        public ulong CommandID => _commandID;
    }

    /// <summary>Base class for a timed waitable actor class whose command has a given duration.</summary>
    public abstract partial class TimedFunctionActor : WaitableFunctionActor
    {
        private System.Threading.Timer _timer;
        private Action<ulong> _callback;

        /// <summary>Invokes actor performs the required work - in this case it simply starts a timer with a duration specified by the params function parameter.</summary>
        /// <param name="params">The device specific function parameters - this classes expects an instance of TimedFunctionParameters.</param>
        /// <param name="callback">This is the method/callback that the actor must call when it is complete.</param>
        /// <param name="sequenceLogger">The sequence logger to log the actions to.</param>
        /// <returns>true if “active”, ie. the actor is not to be called again until after it has been passivated</returns>
        public override ulong Invoke(FunctionParameters @params, ISequenceLogger sequenceLogger, Action<ulong> callback)
        {
            // Only timed parameters carry a duration; any other type fails with 0 and no timer is
            // started.
            var timedParams = @params as TimedFunctionParameters;
            if (timedParams == null)
                return 0;
            // The callback and command ID are stored on the instance, so invoking the same actor
            // again before the timer fires replaces them and the first completion is reported
            // under the new ID.
            _callback = callback;
            _commandID = (ulong)NewUniqueID();
            // A period of Timeout.Infinite makes the timer fire once, after TimerDurationMS milliseconds.
            _timer = new System.Threading.Timer(OnTick, _commandID, timedParams.TimerDurationMS, System.Threading.Timeout.Infinite);
            return _commandID;
        }

        private void OnTick(object state)
        {
            // A null timer means this tick was already handled, so the callback runs at most once
            // for each timer.
            if (_timer == null)
                return;
            _timer = null;
            // The callback is optional; with none, the timer only clears itself.
            _callback?.Invoke(_commandID);
        }
    }

    /// <summary>Base class for a stoppable and waitable actor class</summary>
    public abstract partial class StoppableFunctionActor : WaitableFunctionActor
    {
        /// <summary>The Id returned by the stop method of the actor</summary>
        protected ulong _stopID;

        /// <summary>Stop actor performs action necessary to stop the action.</summary>
        /// <param name="sequenceLogger">The sequence logger to log the actions to.</param>
        /// <param name="callback">This is the method/callback that the actor must call when it is complete.</param>
        /// <returns>The StopID returned from the funtion call (which can returned by the callback)</returns>
        public abstract ulong Stop(ISequenceLogger sequenceLogger, Action<ulong> callback);

        /// <summary>Test whether an actor can be stopped after it has been invoked. Always true.</summary>
        /// <returns>True is always returned by this actor class</returns>
        public override bool CanStop()
        {
            return true;
        }

        /// <summary>Get the unique command Id used by the stop method for this actor.</summary>
        public ulong StopID => _stopID;
    }
}
