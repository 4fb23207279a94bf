/*
 * Describes one device type the simulator can build: its name, type number, group and category
 * flags, channel slots, hardware versions, comms modes and transport. Instances sort by DeviceName
 * using ordinal comparison. The copy constructor makes the same definition with a different
 * transport. The indexer gives bounds-checked access to the channel slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.KinesisSimulator.Model.Transport;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules
{
    public partial class ConstructionDefinition : IComparable
    {
        /// <summary>
        /// Flags can be combined. All is 0x1D, which is 0x01 + 0x04 + 0x08 + 0x10, every listed
        /// group; no member uses bit 0x02.
        /// </summary>
        [Flags]
        public enum DeviceGroups
        {
            Benchtop = 0x0001,
            TCube = 0x0004,
            KCube = 0x0008,
            Integrated = 0x0010,
            All = 0x001d
        };

        [Flags]
        public enum DeviceCatagories
        {
            Motor = 0x0001,
            Piezo = 0x0002,
            NanoTrak = 0x0004,
            Other = 0x0008,
            /// <summary>
            /// Evaluates to 0x0F, the union of the four categories.
            /// </summary>
            All = 0x0001 | 0x002 | 0x004 | 0x008
        };

        public DeviceGroups DeviceGroup { get; private set; }

        public DeviceCatagories DeviceCatagory { get; private set; }

        public string DeviceName { get; }

        public int DeviceType { get; }

        /// <summary>
        /// Items sort by ActuatorName using ordinal comparison. Any argument that is not an item,
        /// null included, compares as smaller, so the method returns 1.
        /// </summary>
        public class ConstructionDefinitionItem : IComparable
        {
            public string ActuatorName { get; set; }

            public List<string> ActuatorList { get; set; }

            public int CompareTo(object obj)
            {
                if (!(obj is ConstructionDefinitionItem))
                {
                    return 1;
                }
                return string.Compare(ActuatorName, (obj as ConstructionDefinitionItem).ActuatorName, StringComparison.Ordinal);
            }
        };

        public ConstructionDefinitionItem[] Channels { get; }

        public int ConfigurableChannels { get; }

        public List<int> HardwareVersions { get; }

        public TransportInfo TransportInfo { get; }

        public List<SimulationServer.CommsModeType> AvailableCommsModes { get; }

        public ConstructionDefinition(int deviceType, string deviceName, DeviceGroups deviceGroup, DeviceCatagories deviceCatagory, List<int> hardwareVersions = null, int configurableChannels = 0, List<SimulationServer.CommsModeType> availableCommsModes = null)
        {
            DeviceGroup = deviceGroup;
            DeviceCatagory = deviceCatagory;
            DeviceType = deviceType;
            DeviceName = deviceName;
            ConfigurableChannels = configurableChannels;
            // The array has one slot per configurable channel, and every slot is null until set
            // through the indexer. A count of 0 gives an empty array.
            Channels = new ConstructionDefinitionItem[configurableChannels];
            HardwareVersions = hardwareVersions;
            // The transport always starts as PipeServer, whatever modes are supplied.
            TransportInfo = new TransportInfo(SimulationServer.CommsModeType.PipeServer);
            // A null list becomes a list holding only PipeServer.
            if (availableCommsModes != null)
                AvailableCommsModes = availableCommsModes;
            else
                AvailableCommsModes = new List<SimulationServer.CommsModeType>() { SimulationServer.CommsModeType.PipeServer };
                
        }

        /// <summary>
        /// Copies the source with a new transport, including its group and category.
        /// </summary>
        public ConstructionDefinition(ConstructionDefinition source, TransportInfo transportInfo)
        {
            DeviceGroup = source.DeviceGroup;
            DeviceCatagory = source.DeviceCatagory;
            DeviceType = source.DeviceType;
            DeviceName = source.DeviceName;
            ConfigurableChannels = source.ConfigurableChannels;
            // The Channels array and HardwareVersions (when non-null) are copied, but the channel
            // items themselves and the AvailableCommsModes list are shared with the source.
            Channels = source.Channels.ToArray();
            HardwareVersions = source.HardwareVersions?.ToList();
            TransportInfo = transportInfo;
            AvailableCommsModes = source.AvailableCommsModes;
        }

        public int CompareTo(object obj)
        {
            if (!(obj is ConstructionDefinition))
            {
                return 1;
            }
            return string.Compare(DeviceName, (obj as ConstructionDefinition).DeviceName, StringComparison.Ordinal);
        }

        /// <summary>
        /// Out-of-range reads return null and out-of-range writes are ignored. With two channels,
        /// this[5] returns null. The uint index rules out negative values.
        /// </summary>
        public ConstructionDefinitionItem this[uint indexer]
        {
            get
            {
                return (indexer >= Channels.Length) ? null : Channels[indexer];
            }
            set
            {
                if(indexer < Channels.Length)
                {
                    Channels[indexer] = value;
                }
            }
        }
    }
}
