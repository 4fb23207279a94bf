/*
 * One deserialized XML record that ties a named parameter value to a stage; BBDData groups these
 * records by Stage.
 */
using System;
using System.Xml.Serialization;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors
{
	[Serializable]
	[XmlType("record")]
	public class BBDStageRecord
	{
		public string Stage { get; set; }

		public string Id { get; set; }

		public string Name { get; set; }

		public string Data { get; set; }
	}
}
