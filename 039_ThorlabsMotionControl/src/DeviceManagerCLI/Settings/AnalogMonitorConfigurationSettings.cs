/*
 * Exposes analog monitor configuration, held in an internal settings array, as a list of plain
 * editable records. AnalogMonitorConfigurationSet is a mutable record of monitor number, motor
 * channel, monitored variable, scale and offset. AnalogMonitorConfigurationSettingsArray wraps an
 * AnalogMonitorConfigSettingsArray. Its constructor sizes a public list to the internal count, and
 * GetData overwrites every slot from the internal data and returns that list. SetData writes
 * records back by position, and PropertyList flattens all entries into numbered keys such as
 * "Scale [1]".
 */
using System;

using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.DeviceManagerCLI.IOConfig;

namespace Thorlabs.MotionControl.DeviceManagerCLI.Settings
{
	public class AnalogMonitorConfigurationSet
	{
		public ushort _monitorNo;
		public ushort _motorChannelNo;
		public AnalogMonitorVariableTypes _monitorVariable;
		public int _scale;
		public int _offset;
		/// <summary>
		/// Values are stored as given; the public fields and the properties below share the same
		/// storage, so either can be read.
		/// </summary>
		public AnalogMonitorConfigurationSet(ushort monitorNo, ushort motorChannelNo, AnalogMonitorVariableTypes monitorVariable, int scale, int offset)
        {
			_monitorNo = monitorNo;
			_motorChannelNo = motorChannelNo;
            _monitorVariable = monitorVariable;
            _scale = scale;
			_offset = offset;
        }
		/// <summary>
		/// Leaves every field at its default; the settings array uses such records as placeholders
		/// until GetData fills each slot.
		/// </summary>
		public AnalogMonitorConfigurationSet()
		{
		}

		public ushort MonitorNo
		{
			get
			{
				return _monitorNo;
			}
			set
			{
				_monitorNo = value;
			}
		}

		public ushort MotorChannelNo
		{
			get
			{
				return _motorChannelNo;
			}
			set
			{
				_motorChannelNo = value;
			}
		}

		public AnalogMonitorVariableTypes MonitorVariable
		{
			get
			{
				return _monitorVariable;
			}
			set
			{
				_monitorVariable = value;
			}
		}

		public int Scale
		{
			get
			{
				return _scale;
			}
			set
			{
				_scale = value;
			}
		}

		public int Offset
		{
			get
			{
				return _offset;
			}
			set
			{
				_offset = value;
			}
		}


	}

	public class AnalogMonitorConfigurationSettingsArray : DeviceSettingsSectionBase
	{
		private System.Collections.Generic.IList<AnalogMonitorConfigurationSet> _publicData;
		 private AnalogMonitorConfigSettingsArray _internal;


		/// <summary>
		/// Leaves _internal and _publicData unset, so only the other constructor yields an object
		/// whose data methods and PropertyList can be called.
		/// </summary>
		public AnalogMonitorConfigurationSettingsArray() 
            : base(DeviceSettingsSectionBase.SettingsUseType.UseEitherSettings)
		{
		}

		public AnalogMonitorConfigurationSettingsArray(AnalogMonitorConfigSettingsArray settings)
            : base(DeviceSettingsSectionBase.SettingsUseType.UseEitherSettings)
		{
			_internal = settings;
			_publicData = new System.Collections.Generic.List<AnalogMonitorConfigurationSet>();
			int i = 0;
			// The if plus do-while runs the body once per internal entry and not at all for a
			// count of zero; a count of 3 adds three placeholders.
			if (i < _internal.Count)
			{
				do
				{
					_publicData.Add(new AnalogMonitorConfigurationSet());
					i = (i + 1);
				} while (i < _internal.Count);
			}
		}


		public override System.Collections.Generic.Dictionary<string, object> PropertyList()
		{
			System.Collections.Generic.Dictionary<string, object> dict = new System.Collections.Generic.Dictionary<string, object>();
			int i = 0;
			if (i < _internal.Count)
			{
				do
				{
					// Keys are numbered from 1, so entry 0 produces keys like "Index [1]" and
					// "MonitorNo [1]"; each entry adds six keys.
					string numStr = string.Format("[{0}]", (i + 1));
                    AnalogMonitorConfigSettingsData settingsFor = _internal.GetData(i);
					{
				        object theItem = settingsFor.Index;
				        dict.Add("Index " + numStr, theItem);
				        theItem = settingsFor.MonitorNo;
				        dict.Add("MonitorNo " + numStr, theItem);
				        theItem = settingsFor.MonitorVariable;
				        dict.Add("MonitorVariable " + numStr, theItem);
				        theItem = settingsFor.MotorChannelNo;
				        dict.Add("MotorChannelNo " + numStr, theItem);
				        theItem = settingsFor.Offset;
				        dict.Add("Offset " + numStr, theItem);
				        theItem = settingsFor.Scale;
				        dict.Add("Scale " + numStr, theItem);
					}
					i = (i + 1);
				} while (i < _internal.Count);
			}
			return dict;
		}

		private AnalogMonitorConfigurationSet GetDataItem(int index)
		{
            AnalogMonitorConfigSettingsData settingsFor = _internal.GetData(index);
            // Converts internal types to the public ones: the monitor variable is cast by numeric
            // value between the two enum types, and the unsigned scale and offset are cast to int.
            return new AnalogMonitorConfigurationSet(settingsFor.MonitorNo, settingsFor.MotorChannelNo, (AnalogMonitorVariableTypes)settingsFor.MonitorVariable, (int) settingsFor.Scale, (int) settingsFor.Offset);
		}

		private void SetDataItem(int index, AnalogMonitorConfigurationSet analogMonitorSet)
		{
            AnalogMonitorConfigSettingsData monitorConfigSettings = _internal.GetData(index);
            // Both Index and MonitorNo come from the record's monitor number narrowed to a byte,
            // since the record has no separate index.
            monitorConfigSettings.Index               = (byte)analogMonitorSet._monitorNo;
            monitorConfigSettings.MonitorNo           = (byte)analogMonitorSet._monitorNo;			
			monitorConfigSettings.MonitorVariable     =       (MOD_AnalogMonitorVariableTypes)analogMonitorSet._monitorVariable;						
			monitorConfigSettings.MotorChannelNo      =       analogMonitorSet._motorChannelNo;
			monitorConfigSettings.Offset              = (uint)analogMonitorSet._offset;
			monitorConfigSettings.Scale               = (uint)analogMonitorSet._scale;
		}


		public System.Collections.Generic.IList<AnalogMonitorConfigurationSet> GetData()
		{
			int i = 0;
			if (i < _publicData.Count)
			{
				do
				{
					// Each slot is replaced with a fresh record, so records handed out by an
					// earlier call are not updated; the same list object is returned every time.
					_publicData[i] = GetDataItem(i);
					i = (i + 1);
				} while (i < _publicData.Count);
			}
			return _publicData;
		}

		/// <summary>
		/// Writes entries by position up to the smaller of the two counts. Extra input records are
		/// ignored, and missing ones leave the internal entries unchanged; for example, 2 records
		/// against 4 slots update slots 0 and 1 only.
		/// </summary>
		public void SetData(System.Collections.Generic.IList<AnalogMonitorConfigurationSet> data)
		{
			int i = 0;
			if (i < _publicData.Count)
			{
				do
				{
					if (data.Count > (i))
					{
						SetDataItem(i, data[i]);
					}
					i = (i + 1);
				} while (i < _publicData.Count);
			}
			return;
		}

	}
}
