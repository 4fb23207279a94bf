/*
 * Exposes auxiliary IO port configuration from an internal settings array as a list of editable
 * records holding port number, port mode and software state. AuxIOPortConfigurationSettingsArray
 * sizes its public list to the internal count and refreshes the list from the internal data in
 * GetData. PropertyList flattens entries into numbered keys, and SetData writes records back.
 * Unlike the analog monitor wrapper, writes locate the internal entry by the record's port number
 * rather than by list position.
 */
using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.DeviceManagerCLI.IOConfig;

namespace Thorlabs.MotionControl.DeviceManagerCLI.Settings
{
	public class AuxIOPortConfigurationSet
	{
		public int _portNumber;
		public AuxPortModeTypes _portMode;
		public ushort _swState;

		public AuxIOPortConfigurationSet(int portNumber, AuxPortModeTypes portMode, ushort swState)
		{
			_portNumber  = portNumber;
			_portMode    = portMode;
			_swState     = swState;
		}
        public AuxIOPortConfigurationSet()
        {
        }

		public int PortNumber
		{
			get
			{
				return _portNumber;
			}
			set
			{
				_portNumber = value;
			}
		}

		public AuxPortModeTypes PortMode
		{
			get
			{
				return _portMode;
			}
			set
			{
				_portMode = value;
			}
		}

		public ushort SWState
		{
			get
			{
				return _swState;
			}
			set
			{
				_swState = value;
			}
		}


	}

	public class AuxIOPortConfigurationSettingsArray : DeviceSettingsSectionBase
	{
		private System.Collections.Generic.IList<AuxIOPortConfigurationSet> _publicData;
		 private AuxIOPortConfigSettingsArray _internal;

		/// <summary>
		/// Creates one placeholder record per internal entry; none are filled until GetData is
		/// called.
		/// </summary>
		public AuxIOPortConfigurationSettingsArray(Thorlabs.MotionControl.PrivateInternal.Settings.AuxIOPortConfigSettingsArray settings)
            : base(DeviceSettingsSectionBase.SettingsUseType.UseEitherSettings)
		{
			_internal = settings;
			_publicData = new System.Collections.Generic.List<AuxIOPortConfigurationSet>();
			int i = 0;
			if (i < _internal.Count)
			{
				do
				{
					_publicData.Add(new AuxIOPortConfigurationSet());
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
					// Numbering starts at 1, and each entry adds four keys; the second entry, for
					// example, yields "PortNo [2]".
					string numStr = string.Format("[{0}]", (i + 1));
					AuxIOPortConfigSettingsData settingsFor = _internal.GetData(i);
					{
				        object theItem = settingsFor.Index;
				        dict.Add("Index " + numStr, theItem);
				        theItem = settingsFor.Mode;
				        dict.Add("Mode " + numStr, theItem);
				        theItem = settingsFor.PortNo;
				        dict.Add("PortNo " + numStr, theItem);
				        theItem = settingsFor.SWState;
				        dict.Add("SWState " + numStr, theItem);
					}
					i = (i + 1);
				} while (i < _internal.Count);
			}
			return dict;
		}

		private AuxIOPortConfigurationSet GetDataItem(int index)
		{
            AuxIOPortConfigSettingsData settingsFor = _internal.GetData(index);
            // The internal Mode is cast to AuxPortModeTypes by numeric value.
            return new AuxIOPortConfigurationSet(settingsFor.PortNo, (AuxPortModeTypes)settingsFor.Mode, settingsFor.SWState);
		}

		private void SetDataItem(AuxIOPortConfigurationSet auxIOPortConfigSet)
		{
			// The internal entry is found by _portNumber, so a record for port 2 updates entry 2
			// wherever it sits in the input list; Index and PortNo are both set from that number
			// narrowed to a byte.
			AuxIOPortConfigSettingsData settingsFor =  _internal.GetData(auxIOPortConfigSet._portNumber);
			settingsFor.Index   = (byte) auxIOPortConfigSet._portNumber;
			settingsFor.Mode    =        (MOD_AuxIOPortMode)auxIOPortConfigSet._portMode;
			settingsFor.SWState =        auxIOPortConfigSet._swState;
			settingsFor.PortNo  = (byte) auxIOPortConfigSet._portNumber;
		}

		public System.Collections.Generic.IList<AuxIOPortConfigurationSet> GetData()
		{
			int i = 0;
			if (i < _publicData.Count)
			{
				do
				{
					_publicData[i] = GetDataItem(i);
					i = (i + 1);
				} while (i < _publicData.Count);
			}
			return _publicData;
		}

		public void SetData(AuxIOPortConfigurationSet data, int index)
		{
			// index only gates the write against the list length; the entry actually written is
			// chosen by the record's port number, not by index.
			if (_publicData.Count > index)
			{
				SetDataItem(data);
			}
		}

		/// <summary>
		/// Loops over at most the list length and writes each input record to the entry named by
		/// its own port number; when two records name the same port, the later one wins.
		/// </summary>
		public void SetData(System.Collections.Generic.IList<AuxIOPortConfigurationSet> data)
		{
			int i = 0;
			if (i < _publicData.Count)
			{
				do
				{
					if (data.Count > (i))
					{
						SetDataItem(data[i]);
					}
					i = (i + 1);
				} while (i < _publicData.Count);
			}
			return;
		}

	}
}
