using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI.IOConfig;

namespace Thorlabs.MotionControl.DeviceManagerUI.Models.Port
{
    /// <summary>
    /// A device's I/O port: its number, its label and the modes it can be set to.
    /// </summary>
    public class PortInformation
    {
        public PortInformation(int portNumber, string name, List<PortModeTypes> portModes)
        {
            PortNumber = portNumber;
            Name = name;
            PortModes = portModes;
        }

        public int PortNumber { get; }

        public string Name { get; }

        public List<PortModeTypes> PortModes { get; }
    }
}
