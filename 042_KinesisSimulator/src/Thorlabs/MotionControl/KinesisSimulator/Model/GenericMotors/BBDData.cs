/*
 * Loads stage parameter records from an XML file and answers lookups that return one stage's
 * parameters as name-to-value text pairs. The Instance property builds a single shared object on
 * first access, using double-checked locking, and reads BBD_Stages.xml from the executing
 * assembly's folder. If that file is missing or cannot be parsed, the instance keeps an empty
 * record list, and every lookup returns an empty dictionary.
 */
using System;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors
{
	public class BBDData
	{
		[Serializable]
		[XmlType("data-set")]
		public class PrivateData
		{
			public PrivateData()
			{
				Records = new List<BBDStageRecord>();
			}

			public List<BBDStageRecord> Records { get; set; }
		}

		/// <summary>
		/// Replaced as a whole on each successful load, so records from an earlier file are dropped
		/// rather than merged.
		/// </summary>
		private PrivateData _data = new PrivateData();
		private static BBDData _instance;
		private static object _instanceLock = new Object();

		public static string ApplicationPath
		{
			get
			{
				return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			}
		}

		/// <summary>
		/// Singleton instance.
		/// </summary>
		public static BBDData Instance
		{
			get
			{
				if (_instance == null)
				{
					lock (_instanceLock)
					{
						if (_instance == null)
						{
							// Attempt to load system-wide data from the current application path
							BBDData instance = new BBDData();
							instance.LoadStages(Path.Combine(ApplicationPath, "BBD_Stages.xml"));
							_instance = instance;
						}
					}
				}

				return _instance;
			}
		}

		public BBDData()
		{
			_data.Records = new List<BBDStageRecord>();
		}

		public bool LoadStages(string filename)
		{
			// Check if the file exists
			if (!File.Exists(filename))
				return false;

			using (Stream fs = File.Open(filename, FileMode.Open, FileAccess.Read))
			{
				try
				{
					// Deserialize the data
					XmlSerializer serializer = new XmlSerializer(typeof(PrivateData));
					// Assigned only after deserialization succeeds, so a malformed file leaves the
					// previously loaded records in place.
					_data = (PrivateData)serializer.Deserialize(fs);
				}
				catch (Exception e)
				{
					EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(2), "LoadConfig", e);
					return false;
				}
			}

			return true;
		}

		public Dictionary<string, string> GetStageParameters(string stage)
		{
            // ToDictionary throws if one stage has two records with the same Name.
            var paramsDictionary = _data.Records.Where(item => item.Stage == stage).ToDictionary(item => item.Name, item => item.Data);

		    // A stage ending in "/M" with no records of its own borrows the records of the name
		    // without that suffix. For example, "ABC/M" looks up "ABC" and then sets Description
		    // to "ABC/M". If "ABC" is also unknown, Description becomes the only entry.
		    if (paramsDictionary.Count == 0 && stage.EndsWith("/M"))
		    {
		        paramsDictionary = GetStageParameters(stage.Substring(0, stage.Length - 2));
		        paramsDictionary["Description"] = stage;
		    }

		    return paramsDictionary;
		}
	}
}
